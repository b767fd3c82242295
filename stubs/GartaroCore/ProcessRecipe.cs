// Stand-in for the engine's export recipe (GARTARO.C1.Core; the engine framework is not served):
// only the bit depth the batch processor's TIFF/JPEG parameters carry.
namespace GARTARO.C1.Core
{
    public class ProcessRecipe
    {
        public enum BitsEnum { Bits8 = 8, Bits16 = 16 }
    }
}
