/*
 * Translates option values between native GARTARO.ModelCore enums and the managed enums for
 * UsmMethod, ClarityMethod, FilmGrainType, CanvasClip and ChromaticAberrationOrigin, and declares
 * the same contract for crop type. Each setting has an abstract base that declares two internal
 * mappings. Every setting except crop type also has a concrete class that implements both mappings
 * with switch statements. The native-to-managed direction takes a pointer to the native value and
 * reads it as a 32-bit int before switching; the managed-to-native direction switches on the
 * managed enum member. When no case matches, DebugEx.Fail is called with a message and the code
 * then returns the first member of the target enum as a fallback.
 */
using GARTARO.C1.Common;

namespace ModelCoreWrapper
{
	#region USM conversions
	/// <summary>
	/// Declares the UsmMethod mapping pair and hangs it on SmartLayerPropertyBase82, the one base
	/// below 119 that has no numbered SmartLayerProperty class. Code holding a
	/// UsmMethodConverterBase reaches UsmMethodConverter's overrides through virtual dispatch.
	/// </summary>
	public abstract class UsmMethodConverterBase : SmartLayerPropertyBase82
	{

		/// <summary>
		/// Takes a pointer rather than a value, so callers need an unsafe context and must pass the
		/// address of a readable native UsmMethod.
		/// </summary>
		internal abstract unsafe UsmMethod MapFromNativeToManaged(GARTARO.ModelCore.UsmMethod* mtd);
		/// <summary>
		/// Managed-to-native direction; takes and returns plain enum values, so no unsafe context
		/// is needed.
		/// </summary>
		internal abstract GARTARO.ModelCore.UsmMethod MapFromManagedToNative(UsmMethod mtd);
	}

	public class UsmMethodConverter : UsmMethodConverterBase
	{
		internal override unsafe UsmMethod MapFromNativeToManaged(GARTARO.ModelCore.UsmMethod* mtd)
		{
			// Reads the native enum storage as a four-byte int; mtd is dereferenced with no null
			// check, so it must point at a valid value.
			int p = *(int*)mtd;
			// The literal case numbers must equal the numeric values of the native members. For
			// example, a stored 2 maps to Edge, and Edge maps back to UsmEdge, so the round trip
			// keeps the value only while UsmEdge is 2.
			switch (p)
			{
				case 0:
					return UsmMethod.Classic;

				case 1:
					return UsmMethod.Smooth;

				case 2:
					return UsmMethod.Edge;
			}
			// Reached for any other int, such as 3 or -1; after DebugEx.Fail the code returns
			// Classic, so an unknown native value reads as the first option.
			DebugEx.Fail("UsmMethod method conversion, native key incompatible with managed key");
			return UsmMethod.Classic;
		}

		/// <summary>
		/// Matches on managed members rather than numbers, so a managed value that matches none of
		/// the three, such as an int cast to UsmMethod, reaches the fallback below.
		/// </summary>
		internal override GARTARO.ModelCore.UsmMethod MapFromManagedToNative(UsmMethod mtd)
		{
			switch (mtd)
			{
				case UsmMethod.Classic:
					return GARTARO.ModelCore.UsmMethod.UsmClassic;

				case UsmMethod.Smooth:
					return GARTARO.ModelCore.UsmMethod.UsmSmooth;

				case UsmMethod.Edge:
					return GARTARO.ModelCore.UsmMethod.UsmEdge;
			}
			// After the failure report the code returns UsmClassic, which matches the Classic
			// fallback of the opposite direction.
			DebugEx.Fail("UsmMethod method conversion, native key incompatible with managed key");
			return GARTARO.ModelCore.UsmMethod.UsmClassic;
		}
	}
	#endregion USM conversions

	#region Clarity conversions
	/// <summary>
	/// Same two-mapping contract for ClarityMethod, placed on SmartLayerPropertyBase119.
	/// </summary>
	public abstract class ClarityMethodConverterBase : SmartLayerPropertyBase119
	{
		internal abstract unsafe ClarityMethod MapFromNativeToManaged(GARTARO.ModelCore.ClarityMethod* mtd);
		internal abstract GARTARO.ModelCore.ClarityMethod MapFromManagedToNative(ClarityMethod mtd);
	}

	public class ClarityMethodConverter : ClarityMethodConverterBase
	{
		internal override unsafe ClarityMethod MapFromNativeToManaged(GARTARO.ModelCore.ClarityMethod* mtd)
		{
			// Native 0..3 map in order to Neutral, Punch, Classic and Natural. A stored 2 yields
			// Classic, and Classic converts back to ClarityClassic, so a round trip holds only
			// while ClarityClassic's numeric value is 2.
			int p = *(int*)mtd;
			switch (p)
			{
				case 0:
					return ClarityMethod.Neutral;
				case 1:
					return ClarityMethod.Punch;
				case 2:
					return ClarityMethod.Classic;
				case 3:
					return ClarityMethod.Natural;
			}
			// Any value outside 0..3 ends here, and the code then returns Neutral.
			DebugEx.Fail("Clarity method conversion, native key incompatible with managed key");
			return ClarityMethod.Neutral;
		}

		/// <summary>
		/// Inverse of the method above; each of the four managed members has exactly one native
		/// target.
		/// </summary>
		internal override GARTARO.ModelCore.ClarityMethod MapFromManagedToNative(ClarityMethod mtd)
		{
			switch (mtd)
			{
				case ClarityMethod.Neutral:
					return GARTARO.ModelCore.ClarityMethod.ClarityNeutral;
				case ClarityMethod.Punch:
					return GARTARO.ModelCore.ClarityMethod.ClarityPunch;
				case ClarityMethod.Classic:
					return GARTARO.ModelCore.ClarityMethod.ClarityClassic;
				case ClarityMethod.Natural:
					return GARTARO.ModelCore.ClarityMethod.ClarityNatural;
			}
			DebugEx.Fail("Clarity method conversion, managed key incompatible with native key");
			return GARTARO.ModelCore.ClarityMethod.ClarityNeutral;
		}
	}
	#endregion Clarity conversions

	#region Suppress Grain Conversions
	/// <summary>
	/// FilmGrainType contract on SmartLayerPropertyBase120, with six options in each direction.
	/// </summary>
	public abstract class FilmGrainTypeConverterBase : SmartLayerPropertyBase120
	{
		internal abstract unsafe FilmGrainType MapFromNativeToManaged(GARTARO.ModelCore.FilmGrainType* mtd);
		internal abstract GARTARO.ModelCore.FilmGrainType MapFromManagedToNative(FilmGrainType mtd);
	}

	public class FilmGrainTypeConverter : FilmGrainTypeConverterBase
	{
		internal override unsafe FilmGrainType MapFromNativeToManaged(GARTARO.ModelCore.FilmGrainType* mtd)
		{
			// Accepts native 0..5; for example, a stored 4 yields TabularGrain. These literals
			// must track the native member values, as in the other literal switches.
			int p = *(int*)mtd;
			switch (p)
			{
				case 0:
					return FilmGrainType.FineGrain;
				case 1:
					return FilmGrainType.SilverRich;
				case 2:
					return FilmGrainType.Soft;
				case 3:
					return FilmGrainType.CubicGrain;
				case 4:
					return FilmGrainType.TabularGrain;
				case 5:
					return FilmGrainType.Harsh;
			}
			// Values below 0 or above 5 fall through, and the code then returns FineGrain.
			DebugEx.Fail("FilmGrainType method conversion, native key incompatible with managed key");
			return FilmGrainType.FineGrain;
		}

		/// <summary>
		/// Each of the six managed members maps to the native member with the matching
		/// Grain-prefixed name; anything else reaches the fallback.
		/// </summary>
		internal override GARTARO.ModelCore.FilmGrainType MapFromManagedToNative(FilmGrainType mtd)
		{
			switch (mtd)
			{
				case FilmGrainType.FineGrain:
					return GARTARO.ModelCore.FilmGrainType.GrainFineGrain;
				case FilmGrainType.SilverRich:
					return GARTARO.ModelCore.FilmGrainType.GrainSilverRich;
				case FilmGrainType.Soft:
					return GARTARO.ModelCore.FilmGrainType.GrainSoft;
				case FilmGrainType.CubicGrain:
					return GARTARO.ModelCore.FilmGrainType.GrainCubicGrain;
				case FilmGrainType.TabularGrain:
					return GARTARO.ModelCore.FilmGrainType.GrainTabularGrain;
				case FilmGrainType.Harsh:
					return GARTARO.ModelCore.FilmGrainType.GrainHarsh;
			}
			DebugEx.Fail("FilmGrainType method conversion, managed key incompatible with native key");
			return GARTARO.ModelCore.FilmGrainType.GrainFineGrain;
		}
	}
	#endregion

	#region Set Crop Conversion
	/// <summary>
	/// CanvasClip contract on SmartLayerPropertyBase121.
	/// </summary>
	public abstract class CanvasClipConverterBase : SmartLayerPropertyBase121
	{
		internal abstract unsafe CanvasClip MapFromNativeToManaged(GARTARO.ModelCore.CanvasClip* mtd);
		internal abstract GARTARO.ModelCore.CanvasClip MapFromManagedToNative(CanvasClip mtd);
	}

	public class CanvasClipConverter : CanvasClipConverterBase
	{
		internal override unsafe CanvasClip MapFromNativeToManaged(GARTARO.ModelCore.CanvasClip* mtd)
		{
			int p = *(int*)mtd;
			switch (p)
			{
				// Case labels are casts of the native members, so this switch follows the native
				// numbering without literals. Those members must have distinct values, because
				// duplicate case labels would not compile.
				case (int)GARTARO.ModelCore.CanvasClip.CanvasClipNone:
					return CanvasClip.None;
				case (int)GARTARO.ModelCore.CanvasClip.CanvasClipWarpLoose:
					return CanvasClip.WarpLoose;
				case (int)GARTARO.ModelCore.CanvasClip.CanvasClipWarpTight:
					return CanvasClip.WarpTight;
			}
			// Unknown native values fall back to None after the failure report.
			DebugEx.Fail("CanvasClip conversion, native key incompatible with manged key");
			return CanvasClip.None;
		}

		/// <summary>
		/// The three managed members map one-to-one onto the three native members matched above, so
		/// the two methods are inverses for every named value.
		/// </summary>
		internal override GARTARO.ModelCore.CanvasClip MapFromManagedToNative(CanvasClip mtd)
		{
			switch (mtd)
			{
				case CanvasClip.None:
					return GARTARO.ModelCore.CanvasClip.CanvasClipNone;
				case CanvasClip.WarpLoose:
					return GARTARO.ModelCore.CanvasClip.CanvasClipWarpLoose;
				case CanvasClip.WarpTight:
					return GARTARO.ModelCore.CanvasClip.CanvasClipWarpTight;
			}
			DebugEx.Fail("CanvasClip conversion, managed key incompatible with native key");
			return GARTARO.ModelCore.CanvasClip.CanvasClipNone;
		}
	}
	#endregion
	#region ChromAbrOrigin Conversion
	/// <summary>
	/// Converts GARTARO.C1.Common.ChromaticAberrationOrigin, written fully qualified throughout, to
	/// and from native ChromAberOrigin; placed on SmartLayerPropertyBase122.
	/// </summary>
	public abstract class ChromAberOriginConverterBase : SmartLayerPropertyBase122
	{
		internal abstract unsafe GARTARO.C1.Common.ChromaticAberrationOrigin MapFromNativeToManaged(GARTARO.ModelCore.ChromAberOrigin* mtd);
		internal abstract GARTARO.ModelCore.ChromAberOrigin MapFromManagedToNative(GARTARO.C1.Common.ChromaticAberrationOrigin mtd);
	}

	public class ChromAberOriginConverter : ChromAberOriginConverterBase
	{
		internal override unsafe GARTARO.C1.Common.ChromaticAberrationOrigin MapFromNativeToManaged(GARTARO.ModelCore.ChromAberOrigin* mtd)
		{
			int p = *(int*)mtd;
			switch (p)
			{
				// Labels come from casting the native members OriginNone, fromLensDB and custom,
				// so no numbers need keeping in step here.
				case (int)GARTARO.ModelCore.ChromAberOrigin.OriginNone:
					return GARTARO.C1.Common.ChromaticAberrationOrigin.None;
				case (int)GARTARO.ModelCore.ChromAberOrigin.fromLensDB:
					return GARTARO.C1.Common.ChromaticAberrationOrigin.FromLensDB;
				case (int)GARTARO.ModelCore.ChromAberOrigin.custom:
					return GARTARO.C1.Common.ChromaticAberrationOrigin.Custom;
			}
			DebugEx.Fail("ChromAbrOrigin conversion, native key incompatible with manged key");
			// Unrecognised native values yield None after the failure report.
			return GARTARO.C1.Common.ChromaticAberrationOrigin.None;
		}

		/// <summary>
		/// Inverse of the method above for the three named origins; any other managed value yields
		/// OriginNone.
		/// </summary>
		internal override GARTARO.ModelCore.ChromAberOrigin MapFromManagedToNative(GARTARO.C1.Common.ChromaticAberrationOrigin mtd)
		{
			switch (mtd)
			{
				case GARTARO.C1.Common.ChromaticAberrationOrigin.None:
					return GARTARO.ModelCore.ChromAberOrigin.OriginNone;
				case GARTARO.C1.Common.ChromaticAberrationOrigin.FromLensDB:
					return GARTARO.ModelCore.ChromAberOrigin.fromLensDB;
				case GARTARO.C1.Common.ChromaticAberrationOrigin.Custom:
					return GARTARO.ModelCore.ChromAberOrigin.custom;
			}
			DebugEx.Fail("ChromAbrOrigin conversion, managed key incompatible with native key");
			return GARTARO.ModelCore.ChromAberOrigin.OriginNone;
		}
	}
	#endregion

	#region Set Crop Conversion
	/// <summary>
	/// Declares the mapping pair between native CropType and managed SetCropType on
	/// SmartLayerPropertyBase123. No class in this file derives from it.
	/// </summary>
	public abstract class CropTypeConverterBase : SmartLayerPropertyBase123
	{
		internal abstract unsafe SetCropType MapFromNativeToManaged(GARTARO.ModelCore.CropType* mtd);
		internal abstract GARTARO.ModelCore.CropType MapFromManagedToNative(SetCropType mtd);
	}
	#endregion
}
