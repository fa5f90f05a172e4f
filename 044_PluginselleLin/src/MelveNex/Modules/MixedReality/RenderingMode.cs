/*
 * Lists rendering modes, visible only inside this assembly.
 */
namespace MelveNex.Modules.MixedReality
{
	internal enum RenderingMode
	{
		Opaque,
		Cutout,
		Fade,
		Transparent,
		Additive,
		Custom
	}
}
