/*
 * Camera model identifiers as numeric codes, with Unknown set to -1.
 */
namespace brameRen.Common.Contracts
{
    public enum ModelId
    {
        Unknown = -1,
        
        /// <summary>
        /// Zero, so default(ModelId) is iXA rather than Unknown.
        /// </summary>
        iXA = 0,
        
        iXU150 = 0x2080,
        iXU1000 = 0x000086,
        iXU1000_Achro = 0x000088,
        iXU1900 = 0x004286,

        /// <summary>
        /// Same value as IXM_50MP (0x110), so converting that value to a name may yield either.
        /// </summary>
        IMX_MASK = 0x000110,

        IXM_50MP = 0x110,
        IXM_100MP_FF = 0x0111,
        IXM_100MP_FF_Tri = 0x0112,
        IXM_100MP_FF_Acr = 0x0113,
        IXM_100MP_Crop = 0x0114,
        IXM_150MP = 0x0115,
        IXM_150MP_Achro = 0x0116,
        IXM_100MP_CrpAcr = 0x0117,
    }
}
