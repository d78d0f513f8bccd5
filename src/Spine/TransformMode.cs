/*
 * Bit flags: NoScaleOrReflection is 4 + 2 = 6, which includes NoScale's bit, and OnlyTranslation
 * is 1 | 6 = 7.
 */
namespace Spine {
	[System.Flags]
	public enum TransformMode {
		Normal = (0),
		OnlyTranslation = (NoRotationOrReflection | NoScaleOrReflection),
		NoRotationOrReflection = (1),
		NoScale = (1 << 1),
		NoScaleOrReflection = ((1 << 2) + NoScale),
	}
}
