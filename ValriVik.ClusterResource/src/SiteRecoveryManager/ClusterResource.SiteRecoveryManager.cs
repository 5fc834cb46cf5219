/*
 * Declares the node action choice for controller entries and a tree-view item structure.
 */
using System;

using System.Windows.Forms;
using System.Management.Automation;

using ValriVik.ClusterResource.Config;

using NetApp.Ontapi.Filer;
using NetApp.Ontapi.Filer.Useradmin;
using NetApp.Ontapi.Filer.Lun;

namespace ValriVik.ClusterResource.SiteRecoveryManager
{
    public enum ControllerNodeAction
    {
        None,
        Create,
        Delete
    }

    /// <summary>
    /// Fields follow the order of the native TVITEM. C# structs are laid out sequentially by
    /// default, so reordering the fields would scramble data passed to native tree-view calls.
    /// </summary>
    public struct TV_ITEM
    {
        public uint mask; 
        public IntPtr hItem; 
        public uint state; 
        public uint stateMask;
        public IntPtr pszText; 
        public int cchTextMax; 
        public int iImage; 
        public int iSelectedImage; 
        public int cChildren; 
        public IntPtr lParam;
    };
}
