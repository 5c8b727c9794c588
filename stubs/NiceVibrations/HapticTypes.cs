// Stand-in for the NiceVibrations plug-in: the haptic types the Lua wrap names.
namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes { Selection, Success, Warning, Failure, LightImpact, MediumImpact, HeavyImpact }
}
