/*
 * Callback signature for events that pass along the affected camera.
 */
namespace brameRen.Common.Contracts
{
    public delegate void CamerEventHandler(ICommonCamera camera);
}
