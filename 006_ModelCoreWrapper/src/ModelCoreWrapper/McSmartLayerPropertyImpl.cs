/*
 * Declares a numbered, flat set of types over McSmartLayerProperty: 123 abstract
 * SmartLayerPropertyBaseN classes and, for 1 through 118 except 82, a concrete SmartLayerPropertyN
 * deriving from its own base. None of them declares a member, so all behaviour comes from
 * McSmartLayerProperty. Bases 82 and 119 through 123 have no numbered concrete class here; the
 * converter bases in EffectTypeConversions derive from them instead. Because no two concrete
 * classes share a base, an abstract member added to one base obliges only the classes beneath that
 * base to implement it.
 */
using GARTARO.C1.Common;

namespace ModelCoreWrapper
{
	/// <summary>
	/// Empty abstract base, so it cannot be instantiated directly; SmartLayerProperty1 is the only
	/// class in this file that derives from it.
	/// </summary>
	public abstract class SmartLayerPropertyBase1 : McSmartLayerProperty
	{

	}

	/// <summary>
	/// This class is non-abstract and declares nothing, so it compiles only while
	/// McSmartLayerProperty and its own base leave no abstract member unimplemented. With no
	/// constructor declared, the compiler supplies a public parameterless one.
	/// </summary>
	public class SmartLayerProperty1 : SmartLayerPropertyBase1
	{
	}

	public abstract class SmartLayerPropertyBase2 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty2 : SmartLayerPropertyBase2
	{
	}

	public abstract class SmartLayerPropertyBase3 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty3 : SmartLayerPropertyBase3
	{
	}

	public abstract class SmartLayerPropertyBase4 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty4 : SmartLayerPropertyBase4
	{
	}

	public abstract class SmartLayerPropertyBase5 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty5 : SmartLayerPropertyBase5
	{
	}

	public abstract class SmartLayerPropertyBase6 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty6 : SmartLayerPropertyBase6
	{
	}

	public abstract class SmartLayerPropertyBase7 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty7 : SmartLayerPropertyBase7
	{
	}

	public abstract class SmartLayerPropertyBase8 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty8 : SmartLayerPropertyBase8
	{
	}

	public abstract class SmartLayerPropertyBase9 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty9 : SmartLayerPropertyBase9
	{
	}

	/// <summary>
	/// Adding an abstract member to SmartLayerPropertyBase10 requires an override in
	/// SmartLayerProperty10 only; no other pair is affected.
	/// </summary>
	public abstract class SmartLayerPropertyBase10 : McSmartLayerProperty
	{

	}

	/// <summary>
	/// A type test against SmartLayerPropertyBase10 matches this class, and nothing else in this
	/// file.
	/// </summary>
	public class SmartLayerProperty10 : SmartLayerPropertyBase10
	{
	}

	public abstract class SmartLayerPropertyBase11 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty11 : SmartLayerPropertyBase11
	{
	}

	public abstract class SmartLayerPropertyBase12 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty12 : SmartLayerPropertyBase12
	{
	}

	public abstract class SmartLayerPropertyBase13 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty13 : SmartLayerPropertyBase13
	{
	}

	public abstract class SmartLayerPropertyBase14 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty14 : SmartLayerPropertyBase14
	{
	}

	public abstract class SmartLayerPropertyBase15 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty15 : SmartLayerPropertyBase15
	{
	}

	public abstract class SmartLayerPropertyBase16 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty16 : SmartLayerPropertyBase16
	{
	}

	public abstract class SmartLayerPropertyBase17 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty17 : SmartLayerPropertyBase17
	{
	}

	public abstract class SmartLayerPropertyBase18 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty18 : SmartLayerPropertyBase18
	{
	}

	public abstract class SmartLayerPropertyBase19 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty19 : SmartLayerPropertyBase19
	{
	}

	/// <summary>
	/// The pattern continues unchanged; nothing in these declarations says which setting a given
	/// number stands for.
	/// </summary>
	public abstract class SmartLayerPropertyBase20 : McSmartLayerProperty
	{

	}

	/// <summary>
	/// As with every concrete class here, it is public and not sealed, so it can be subclassed
	/// further.
	/// </summary>
	public class SmartLayerProperty20 : SmartLayerPropertyBase20
	{
	}

	public abstract class SmartLayerPropertyBase21 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty21 : SmartLayerPropertyBase21
	{
	}

	public abstract class SmartLayerPropertyBase22 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty22 : SmartLayerPropertyBase22
	{
	}

	public abstract class SmartLayerPropertyBase23 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty23 : SmartLayerPropertyBase23
	{
	}

	public abstract class SmartLayerPropertyBase24 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty24 : SmartLayerPropertyBase24
	{
	}

	public abstract class SmartLayerPropertyBase25 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty25 : SmartLayerPropertyBase25
	{
	}

	public abstract class SmartLayerPropertyBase26 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty26 : SmartLayerPropertyBase26
	{
	}

	public abstract class SmartLayerPropertyBase27 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty27 : SmartLayerPropertyBase27
	{
	}

	public abstract class SmartLayerPropertyBase28 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty28 : SmartLayerPropertyBase28
	{
	}

	public abstract class SmartLayerPropertyBase29 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty29 : SmartLayerPropertyBase29
	{
	}

	/// <summary>
	/// These are public type names, so renumbering or removing a pair means changing every
	/// reference to SmartLayerProperty30 or its base as well.
	/// </summary>
	public abstract class SmartLayerPropertyBase30 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty30 : SmartLayerPropertyBase30
	{
	}

	public abstract class SmartLayerPropertyBase31 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty31 : SmartLayerPropertyBase31
	{
	}

	public abstract class SmartLayerPropertyBase32 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty32 : SmartLayerPropertyBase32
	{
	}

	public abstract class SmartLayerPropertyBase33 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty33 : SmartLayerPropertyBase33
	{
	}

	public abstract class SmartLayerPropertyBase34 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty34 : SmartLayerPropertyBase34
	{
	}

	public abstract class SmartLayerPropertyBase35 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty35 : SmartLayerPropertyBase35
	{
	}

	public abstract class SmartLayerPropertyBase36 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty36 : SmartLayerPropertyBase36
	{
	}

	public abstract class SmartLayerPropertyBase37 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty37 : SmartLayerPropertyBase37
	{
	}

	public abstract class SmartLayerPropertyBase38 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty38 : SmartLayerPropertyBase38
	{
	}

	public abstract class SmartLayerPropertyBase39 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty39 : SmartLayerPropertyBase39
	{
	}

	/// <summary>
	/// Like every base here, SmartLayerPropertyBase40 is public and derives directly from
	/// McSmartLayerProperty, with no shared intermediate layer.
	/// </summary>
	public abstract class SmartLayerPropertyBase40 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty40 : SmartLayerPropertyBase40
	{
	}

	public abstract class SmartLayerPropertyBase41 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty41 : SmartLayerPropertyBase41
	{
	}

	public abstract class SmartLayerPropertyBase42 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty42 : SmartLayerPropertyBase42
	{
	}

	public abstract class SmartLayerPropertyBase43 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty43 : SmartLayerPropertyBase43
	{
	}

	public abstract class SmartLayerPropertyBase44 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty44 : SmartLayerPropertyBase44
	{
	}

	public abstract class SmartLayerPropertyBase45 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty45 : SmartLayerPropertyBase45
	{
	}

	public abstract class SmartLayerPropertyBase46 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty46 : SmartLayerPropertyBase46
	{
	}

	public abstract class SmartLayerPropertyBase47 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty47 : SmartLayerPropertyBase47
	{
	}

	public abstract class SmartLayerPropertyBase48 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty48 : SmartLayerPropertyBase48
	{
	}

	public abstract class SmartLayerPropertyBase49 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty49 : SmartLayerPropertyBase49
	{
	}

	/// <summary>
	/// An instance of SmartLayerProperty50 is also a SmartLayerPropertyBase50 and a
	/// McSmartLayerProperty, and nothing more specific.
	/// </summary>
	public abstract class SmartLayerPropertyBase50 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty50 : SmartLayerPropertyBase50
	{
	}

	public abstract class SmartLayerPropertyBase51 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty51 : SmartLayerPropertyBase51
	{
	}

	public abstract class SmartLayerPropertyBase52 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty52 : SmartLayerPropertyBase52
	{
	}

	public abstract class SmartLayerPropertyBase53 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty53 : SmartLayerPropertyBase53
	{
	}

	public abstract class SmartLayerPropertyBase54 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty54 : SmartLayerPropertyBase54
	{
	}

	public abstract class SmartLayerPropertyBase55 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty55 : SmartLayerPropertyBase55
	{
	}

	public abstract class SmartLayerPropertyBase56 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty56 : SmartLayerPropertyBase56
	{
	}

	public abstract class SmartLayerPropertyBase57 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty57 : SmartLayerPropertyBase57
	{
	}

	public abstract class SmartLayerPropertyBase58 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty58 : SmartLayerPropertyBase58
	{
	}

	public abstract class SmartLayerPropertyBase59 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty59 : SmartLayerPropertyBase59
	{
	}

	/// <summary>
	/// Same empty pairing; any behaviour change has to go into McSmartLayerProperty or into a
	/// specific base.
	/// </summary>
	public abstract class SmartLayerPropertyBase60 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty60 : SmartLayerPropertyBase60
	{
	}

	public abstract class SmartLayerPropertyBase61 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty61 : SmartLayerPropertyBase61
	{
	}

	public abstract class SmartLayerPropertyBase62 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty62 : SmartLayerPropertyBase62
	{
	}

	public abstract class SmartLayerPropertyBase63 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty63 : SmartLayerPropertyBase63
	{
	}

	public abstract class SmartLayerPropertyBase64 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty64 : SmartLayerPropertyBase64
	{
	}

	public abstract class SmartLayerPropertyBase65 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty65 : SmartLayerPropertyBase65
	{
	}

	public abstract class SmartLayerPropertyBase66 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty66 : SmartLayerPropertyBase66
	{
	}

	public abstract class SmartLayerPropertyBase67 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty67 : SmartLayerPropertyBase67
	{
	}

	public abstract class SmartLayerPropertyBase68 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty68 : SmartLayerPropertyBase68
	{
	}

	public abstract class SmartLayerPropertyBase69 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty69 : SmartLayerPropertyBase69
	{
	}

	/// <summary>
	/// Pair 70 follows the same shape; members added to McSmartLayerProperty reach every class in
	/// this file at once.
	/// </summary>
	public abstract class SmartLayerPropertyBase70 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty70 : SmartLayerPropertyBase70
	{
	}

	public abstract class SmartLayerPropertyBase71 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty71 : SmartLayerPropertyBase71
	{
	}

	public abstract class SmartLayerPropertyBase72 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty72 : SmartLayerPropertyBase72
	{
	}

	public abstract class SmartLayerPropertyBase73 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty73 : SmartLayerPropertyBase73
	{
	}

	public abstract class SmartLayerPropertyBase74 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty74 : SmartLayerPropertyBase74
	{
	}

	public abstract class SmartLayerPropertyBase75 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty75 : SmartLayerPropertyBase75
	{
	}

	public abstract class SmartLayerPropertyBase76 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty76 : SmartLayerPropertyBase76
	{
	}

	public abstract class SmartLayerPropertyBase77 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty77 : SmartLayerPropertyBase77
	{
	}

	public abstract class SmartLayerPropertyBase78 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty78 : SmartLayerPropertyBase78
	{
	}

	public abstract class SmartLayerPropertyBase79 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty79 : SmartLayerPropertyBase79
	{
	}

	public abstract class SmartLayerPropertyBase80 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty80 : SmartLayerPropertyBase80
	{
	}

	/// <summary>
	/// SmartLayerPropertyBase81 is the last base before 82 that has a numbered concrete class.
	/// </summary>
	public abstract class SmartLayerPropertyBase81 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty81 : SmartLayerPropertyBase81
	{
	}

	/// <summary>
	/// Unlike its neighbours, this base has no SmartLayerProperty82. UsmMethodConverterBase derives
	/// from it, so an abstract member added here must be implemented by UsmMethodConverter rather
	/// than by a numbered class.
	/// </summary>
	public abstract class SmartLayerPropertyBase82 : McSmartLayerProperty
	{
	}

	/// <summary>
	/// The usual base-plus-class pairing resumes here and runs through 118.
	/// </summary>
	public abstract class SmartLayerPropertyBase83 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty83 : SmartLayerPropertyBase83
	{
	}

	public abstract class SmartLayerPropertyBase84 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty84 : SmartLayerPropertyBase84
	{
	}

	public abstract class SmartLayerPropertyBase85 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty85 : SmartLayerPropertyBase85
	{
	}

	public abstract class SmartLayerPropertyBase86 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty86 : SmartLayerPropertyBase86
	{
	}

	public abstract class SmartLayerPropertyBase87 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty87 : SmartLayerPropertyBase87
	{
	}

	public abstract class SmartLayerPropertyBase88 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty88 : SmartLayerPropertyBase88
	{
	}

	public abstract class SmartLayerPropertyBase89 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty89 : SmartLayerPropertyBase89
	{
	}

	/// <summary>
	/// A type test for SmartLayerPropertyBase90 matches SmartLayerProperty90 only, as with the
	/// other paired bases.
	/// </summary>
	public abstract class SmartLayerPropertyBase90 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty90 : SmartLayerPropertyBase90
	{
	}

	public abstract class SmartLayerPropertyBase91 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty91 : SmartLayerPropertyBase91
	{
	}

	public abstract class SmartLayerPropertyBase92 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty92 : SmartLayerPropertyBase92
	{
	}

	public abstract class SmartLayerPropertyBase93 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty93 : SmartLayerPropertyBase93
	{
	}

	public abstract class SmartLayerPropertyBase94 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty94 : SmartLayerPropertyBase94
	{
	}

	public abstract class SmartLayerPropertyBase95 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty95 : SmartLayerPropertyBase95
	{
	}

	public abstract class SmartLayerPropertyBase96 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty96 : SmartLayerPropertyBase96
	{
	}

	public abstract class SmartLayerPropertyBase97 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty97 : SmartLayerPropertyBase97
	{
	}

	public abstract class SmartLayerPropertyBase98 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty98 : SmartLayerPropertyBase98
	{
	}

	public abstract class SmartLayerPropertyBase99 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty99 : SmartLayerPropertyBase99
	{
	}

	/// <summary>
	/// Pair 100 follows the same shape; crossing into three-digit numbers changes nothing
	/// structurally.
	/// </summary>
	public abstract class SmartLayerPropertyBase100 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty100 : SmartLayerPropertyBase100
	{
	}

	public abstract class SmartLayerPropertyBase101 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty101 : SmartLayerPropertyBase101
	{
	}

	public abstract class SmartLayerPropertyBase102 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty102 : SmartLayerPropertyBase102
	{
	}

	public abstract class SmartLayerPropertyBase103 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty103 : SmartLayerPropertyBase103
	{
	}

	public abstract class SmartLayerPropertyBase104 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty104 : SmartLayerPropertyBase104
	{
	}

	public abstract class SmartLayerPropertyBase105 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty105 : SmartLayerPropertyBase105
	{
	}

	public abstract class SmartLayerPropertyBase106 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty106 : SmartLayerPropertyBase106
	{
	}

	public abstract class SmartLayerPropertyBase107 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty107 : SmartLayerPropertyBase107
	{
	}

	public abstract class SmartLayerPropertyBase108 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty108 : SmartLayerPropertyBase108
	{
	}

	public abstract class SmartLayerPropertyBase109 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty109 : SmartLayerPropertyBase109
	{
	}

	/// <summary>
	/// Same empty pairing; both types inherit everything from McSmartLayerProperty.
	/// </summary>
	public abstract class SmartLayerPropertyBase110 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty110 : SmartLayerPropertyBase110
	{
	}

	public abstract class SmartLayerPropertyBase111 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty111 : SmartLayerPropertyBase111
	{
	}

	public abstract class SmartLayerPropertyBase112 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty112 : SmartLayerPropertyBase112
	{
	}

	public abstract class SmartLayerPropertyBase113 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty113 : SmartLayerPropertyBase113
	{
	}

	public abstract class SmartLayerPropertyBase114 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty114 : SmartLayerPropertyBase114
	{
	}

	public abstract class SmartLayerPropertyBase115 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty115 : SmartLayerPropertyBase115
	{
	}

	public abstract class SmartLayerPropertyBase116 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty116 : SmartLayerPropertyBase116
	{
	}

	public abstract class SmartLayerPropertyBase117 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty117 : SmartLayerPropertyBase117
	{
	}

	/// <summary>
	/// SmartLayerPropertyBase118 is the last base that has a numbered concrete class.
	/// </summary>
	public abstract class SmartLayerPropertyBase118 : McSmartLayerProperty
	{

	}

	public class SmartLayerProperty118 : SmartLayerPropertyBase118
	{
	}

	/// <summary>
	/// Base of ClarityMethodConverterBase; there is no SmartLayerProperty119, so
	/// ClarityMethodConverter is the concrete class below it.
	/// </summary>
	public abstract class SmartLayerPropertyBase119 : McSmartLayerProperty
	{
	}

	/// <summary>
	/// Base of FilmGrainTypeConverterBase, whose concrete class is FilmGrainTypeConverter.
	/// </summary>
	public abstract class SmartLayerPropertyBase120 : McSmartLayerProperty
	{

	}

	/// <summary>
	/// Base of CanvasClipConverterBase, whose concrete class is CanvasClipConverter.
	/// </summary>
	public abstract class SmartLayerPropertyBase121 : McSmartLayerProperty
	{

	}

	/// <summary>
	/// Base of ChromAberOriginConverterBase, whose concrete class is ChromAberOriginConverter.
	/// </summary>
	public abstract class SmartLayerPropertyBase122 : McSmartLayerProperty
	{

	}

	/// <summary>
	/// Base of CropTypeConverterBase, which is itself abstract. No concrete type in either file
	/// derives from it.
	/// </summary>
	public abstract class SmartLayerPropertyBase123 : McSmartLayerProperty
	{

	}
}
