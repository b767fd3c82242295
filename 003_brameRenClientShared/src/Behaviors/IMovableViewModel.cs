namespace brameRen.Client.Shared.Behaviors
{
    /// <summary>
    /// View model of an element moved by <see cref="MoveCameraBehavior"/>.
    /// </summary>
    public interface IMovableViewModel
    {
        void Click();

        void StartMoving();

        void EndMoving();
    }
}
