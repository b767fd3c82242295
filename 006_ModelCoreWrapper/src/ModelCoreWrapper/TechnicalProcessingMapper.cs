/*
 * Translates technical processing methods between the native GARTARO.ModelCore enum and the
 * managed TechnicalProcessingMethod enum, covering four values in each direction. Unrecognised
 * input in either direction is reported through DebugEx.Fail and then falls back to Photography.
 */
namespace ModelCoreWrapper
{
    public class TechnicalProcessingMapper : ModelCoreWrapper.TechnicalProcessingMapperBase
    {
        /// <summary>
        /// mtd must point to readable native storage, and its first four bytes are read as an int
        /// code; for example, 3 yields ReproFilmPositives.
        /// </summary>
        internal override unsafe TechnicalProcessingMethod MapFromNativeToManaged(GARTARO.ModelCore.TechnicalProcessingMethod* mtd)
        {
            int num = *(int*)mtd;
            switch (num)
            {
                case 0:
                    return TechnicalProcessingMethod.Photography;
                case 1:
                    return TechnicalProcessingMethod.Scientific;
                case 2:
                    return TechnicalProcessingMethod.ReproFilmNegatives;
                case 3:
                    return TechnicalProcessingMethod.ReproFilmPositives;
            }
            // Codes outside 0 to 3 land here and return Photography, which is the same result as
            // code 0.
            DebugEx.Fail("TechnicalProcessingMethod conversion, native key incompatible with manged key");
            return TechnicalProcessingMethod.Photography;
        }
        internal override GARTARO.ModelCore.TechnicalProcessingMethod MapFromManagedToNative(TechnicalProcessingMethod mtd)
        {
            switch (mtd)
            {
                case TechnicalProcessingMethod.Photography:
                    return GARTARO.ModelCore.TechnicalProcessingMethod.Photography;
                case TechnicalProcessingMethod.Scientific:
                    return GARTARO.ModelCore.TechnicalProcessingMethod.Scientific;
                case TechnicalProcessingMethod.ReproFilmNegatives:
                    return GARTARO.ModelCore.TechnicalProcessingMethod.ReproFilmNegatives;
                case TechnicalProcessingMethod.ReproFilmPositives:
                    return GARTARO.ModelCore.TechnicalProcessingMethod.ReproFilmPositives;
            }
            // Reached for managed values outside the four named cases, such as an arbitrary
            // integer cast to the enum.
            DebugEx.Fail("TechnicalProcessingMethod conversion, managed key incompatible with native key");
            return GARTARO.ModelCore.TechnicalProcessingMethod.Photography;
        }
        public TechnicalProcessingMapper()
        {
        }
    }
}
