/*
 * Win32 tree-view message and flag constants, plus a user32 SendMessage import that passes a
 * TV_ITEM by reference, for setting item state such as the state image directly on a tree-view
 * handle.
 */
using System.Runtime.InteropServices;

namespace ValriVik.ClusterResource.SiteRecoveryManager
{
    public class TreeViewInterop
    {
        public const uint TVM_SETITEMA = 0x110D;
        public const uint TVM_SETITEM = 0x110D;
        public const uint TVM_SETITEMW = 0x113F;
        public const uint WM_LBUTTONDBLCLK = 0x203;
        public const uint TVIF_STATE = 0x8;
        public const uint TVIS_STATEIMAGEMASK = 0xF000;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern System.IntPtr SendMessage(System.Runtime.InteropServices.HandleRef hWnd, uint Msg, System.UIntPtr wParam, ref TV_ITEM lParam);

    }
}
