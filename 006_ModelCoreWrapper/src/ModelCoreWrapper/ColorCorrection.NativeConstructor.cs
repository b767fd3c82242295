using NativeCore = GARTARO.ModelCore;

namespace ModelCoreWrapper
{
    public partial class ColorCorrection
    {
        /// <summary>
        /// Takes its own copy of the 72-byte native correction; ReleaseNative frees it with that size.
        /// </summary>
        public unsafe ColorCorrection(NativeCore.ColorCorrection* argCorrection)
        {
            m_colorCorrection = (NativeCore.ColorCorrection*)Module1.@new(72ul);
            System.Buffer.MemoryCopy(argCorrection, m_colorCorrection, 72, 72);
        }
    }
}
