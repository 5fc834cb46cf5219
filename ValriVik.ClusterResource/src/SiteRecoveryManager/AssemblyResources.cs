/*
 * Each property returns a new empty bitmap on every read: 16 by 16 pixels, or 32 by 32 for the
 * names ending in Large.
 */
using System.Drawing;

namespace ValriVik.ClusterResource.SiteRecoveryManager
{
    /// <summary>
    /// The snap-in's images: blank placeholders, 16x16 and 32x32 (Large), until art exists.
    /// </summary>
    internal static class AssemblyResources
    {
        /// <summary>
        /// Expression-bodied and not cached, so two reads give two distinct Bitmap objects, each
        /// owned by its caller.
        /// </summary>
        internal static Bitmap appIcon => new Bitmap(16, 16);
        internal static Bitmap appIconLarge => new Bitmap(32, 32);
        internal static Bitmap Computer => new Bitmap(16, 16);
        internal static Bitmap ComputerLarge => new Bitmap(32, 32);
        internal static Bitmap Domain => new Bitmap(16, 16);
        internal static Bitmap DomainLarge => new Bitmap(32, 32);
        internal static Bitmap Filer => new Bitmap(16, 16);
        internal static Bitmap FilerLarge => new Bitmap(32, 32);
        internal static Bitmap relationshipMirror => new Bitmap(16, 16);
        internal static Bitmap relationshipMirrorLarge => new Bitmap(32, 32);
    }
}
