// Stand-in for the IxveVik hyper-casual utilities package: imported by DataController.cs, nothing in it is used.
// A namespace shows in a built library only with a type in it.
namespace IxveVik.HyperCasual.Utilities
{
    internal static class Namespace
    {
    }
}
