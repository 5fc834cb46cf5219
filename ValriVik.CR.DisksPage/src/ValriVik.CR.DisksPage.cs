/*
 * Declares native entry points for MFC, ATL, COM, the registry and the cluster API, and wraps them
 * in small managed helpers for a disks property page and its module. Several helpers turn native
 * status codes into HRESULTs or MFC exceptions. Others copy strings with explicit bounds, or
 * register and unregister an extension under a cluster resource-type key. A group of methods keeps
 * a GC handle in the first field of a native root, and its setters dispose an old target when a
 * new one replaces it. The rest runs module load and unload: a shared domain counter, a
 * reference-counted lock, and exit lists whose pointers are stored encoded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using MFCMIFC80;
using Microsoft.VisualC;
using ATL;

internal partial class DisksPageModule {
    /// <summary>
    /// Typed by a one-letter namespace and kept at a fixed address with the other fields below, so
    /// native code can reach it through a stable pointer.
    /// </summary>
    [FixedAddressValueType]
    internal static a.br firstModuleEntry;
    [FixedAddressValueType]
    internal static a.br secondModuleEntry;
    /// <summary>
    /// Progress of the main initialization. ResetInitState puts it back to NotStarted without
    /// touching the other progress fields.
    /// </summary>
    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress.State initState;
    /// <summary>
    /// A plain flag that ResetInitialized clears. No other member here reads it.
    /// </summary>
    [FixedAddressValueType]
    internal static bool initialized;
    /// <summary>
    /// Progress of native-side initialization, which ResetNativeInitState returns to NotStarted.
    /// </summary>
    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress.State nativeInitState;
    /// <summary>
    /// Progress of vtable setup, which ResetVtableInitState returns to NotStarted.
    /// </summary>
    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress.State vtableInitState;
    /// <summary>
    /// Set to 1 by the first DomainUnload that gets past its exchange, so later unload events skip
    /// teardown. ResetDomainUninitialized clears it again.
    /// </summary>
    [FixedAddressValueType]
    internal static int domainUninitialized;
    /// <summary>
    /// DomainUnload runs teardown only when this is nonzero. ResetDomainInitialized sets it to 0,
    /// which makes any later unload a no-op.
    /// </summary>
    [FixedAddressValueType]
    internal static int domainInitialized;
    /// <summary>
    /// Progress of per-domain initialization, which ResetPerAppDomainInitState returns to
    /// NotStarted.
    /// </summary>
    [FixedAddressValueType]
    internal static CrtImplementationDetails.Progress.State perAppDomainInitState;
    /// <summary>
    /// Capacity of the per-domain exit list in entries, not bytes. _initatexit_app_domain sets it
    /// to 32.
    /// </summary>
    [FixedAddressValueType]
    internal static ulong __exit_list_size_app_domain;
    /// <summary>
    /// Start of the per-domain exit list. It holds the encoded pointer, so it must be decoded
    /// before any entry is reached.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;
    /// <summary>
    /// End marker of the per-domain exit list. It starts equal to the begin pointer, which marks
    /// the list as empty.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitend_app_domain;
    /// <summary>
    /// Counts InitializeLock calls not yet matched by ReleaseLock. When ReleaseLock takes it to
    /// exactly zero, the lock is destroyed.
    /// </summary>
    [FixedAddressValueType]
    internal static int lockRefCount;
    /// <summary>
    /// Raw lock handle value. GetLockHandle turns it into a GCHandle when it is non-null, and
    /// InitializeLock clears it before the lock object is set.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe void* lockHandle;

    /// <summary>
    /// Gives direct access to the wide-character buffer held inside a CString.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe char* GetStringBuffer(ATL.CSimpleStringT* p0);

    /// <summary>
    /// Builds an empty CString in storage the caller supplies. Each construction must be matched by
    /// CStringDestruct on the same pointer before that storage is reused.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe ATL.CStringT* CStringConstruct(ATL.CStringT* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void CStringDestruct(ATL.CStringT* p0);

    /// <summary>
    /// Loads a string resource by numeric ID into an existing CString. The int result is nonzero on
    /// success.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int CStringLoadString(ATL.CStringT* p0, uint p1);

    /// <summary>
    /// Raw allocator that CreateParamsPage uses to get storage before construction. Memory from it
    /// goes back through delete, which is reached via DeleteInstance.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* @new(ulong p0);

    /// <summary>
    /// Makes a sheet page handle from a filled page descriptor, such as the one CPropertyPageGetPSP
    /// returns.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe _PSP* CreatePropertySheetPageW(_PROPSHEETPAGEW* p0);

    /// <summary>
    /// This group hooks into the C++ exception runtime. An object registered with
    /// __CxxRegisterExceptionObject is later released with __CxxUnregisterExceptionObject.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int __CxxQueryExceptionSize();

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int __CxxDetectRethrow(void* p0);

    /// <summary>
    /// CheckedWcsncpy throws this for every copy error code other than 0, 12 and 80.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void AfxThrowInvalidArgException();

    /// <summary>
    /// Maps a window handle to its CWnd wrapper, which can be a temporary object, so the pointer
    /// should not be kept beyond the current message.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe CWnd* CWndFromHandle(HWND__* p0);

    /// <summary>
    /// Attach binds a handle to a CWnd and Detach unbinds it and returns the handle. Every attach
    /// needs a detach before the CWnd is destroyed, or the window would be destroyed with it.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int CWndAttach(CWnd* p0, HWND__* p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe HWND__* CWndDetach(CWnd* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void CWndPostNcDestroy(CWnd* p0);

    /// <summary>
    /// Sends the current message on to default processing and returns that result.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe long CWndDefault(CWnd* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe COleControlContainer* CWndGetControlContainer(CWnd* p0);

    /// <summary>
    /// The int argument sets the direction. Nonzero copies control values into members, and zero
    /// copies members into controls. The result is nonzero when the exchange succeeds.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int CWndUpdateData(CWnd* p0, int p1);

    /// <summary>
    /// Undoes InitializeCriticalSection. It must run exactly once per section, after the last
    /// thread has left it.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);

    /// <summary>
    /// GetFileNameOffset steps through the path with this, one character at a time, so it can move
    /// over multi-unit characters.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe char* CharNextW(char* p0);

    /// <summary>
    /// GetPageRuntimeClass returns this class descriptor directly.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe CRuntimeClass* GetPropertyPageClass();

    /// <summary>
    /// Two in-place constructors for the page: one takes three numeric arguments and the other only
    /// the storage pointer. CommonConstruct is the shared two-argument initializer.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe CPropertyPage* CPropertyPageConstruct(CPropertyPage* p0, uint p1, uint p2, uint p3);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe CPropertyPage* CPropertyPageConstruct(CPropertyPage* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void CPropertyPageCommonConstruct(CPropertyPage* p0, uint p1, uint p2);

    /// <summary>
    /// Returns the page's descriptor structure, which CreatePropertySheetPageW can take as input.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe _PROPSHEETPAGEW* CPropertyPageGetPSP(CPropertyPage* p0);

    /// <summary>
    /// OnValueChanged calls this with 1, which enables the sheet's apply action for the page.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void CPropertyPageSetModified(CPropertyPage* p0, int p1);

    /// <summary>
    /// Default activation and apply handlers. A nonzero result lets the sheet continue.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int CPropertyPageOnSetActive(CPropertyPage* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int CPropertyPageOnApply(CPropertyPage* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void CPropertyPageDestruct(CPropertyPage* p0);

    /// <summary>
    /// FreeBstr passes the string pointer read from a CComBSTR to this.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void SysFreeString(char* p0);

    /// <summary>
    /// ThrowHResult routes every code other than out-of-memory here, with the HRESULT as the
    /// argument.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void AfxThrowOleException(int p0);

    /// <summary>
    /// MaintainStateConstruct switches MFC to the given module state for as long as the state
    /// object lives. Its destruction restores the previous state.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe AFX_MODULE_STATE* AfxGetModuleState();

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe AFX_MAINTAIN_STATE2* MaintainStateConstruct(AFX_MAINTAIN_STATE2* p0, AFX_MODULE_STATE* p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void __CxxUnregisterExceptionObject(void* p0, int p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void delete(void* p0);

    /// <summary>
    /// Pointer-taking form of dialog creation. The uint overload further down packs a resource ID
    /// into this pointer.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int CDialogCreate(CDialog* p0, char* p1, CWnd* p2);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int CDialogOnInitDialog(CDialog* p0);

    /// <summary>
    /// HResultFromLastError and the cluster extension methods read the thread's last error through
    /// this.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint GetLastError();

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void CObjectDelete(void* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void CExceptionDelete(CException* p0);

    /// <summary>
    /// Signals failed validation during data exchange. It throws instead of returning, so no code
    /// after the call runs.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void CDataExchangeFail(CDataExchange* p0);

    /// <summary>
    /// Used by ThrowHResult for the out-of-memory HRESULT and by CheckedWcsncpy for error 12.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void AfxThrowMemoryException();

    /// <summary>
    /// Shows a message box with text, style flags and a help context, and returns the button that
    /// was chosen.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int AfxMessageBox(char* p0, uint p1, uint p2);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int AfxDeactivateActCtx(uint p0, ulong p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int __CxxRegisterExceptionObject(void* p0, void* p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe HINSTANCE__* GetModuleHandleW(char* p0);

    /// <summary>
    /// Sends a control code to a cluster resource, optionally on a given node, with input and
    /// output buffers. The last argument receives the number of bytes returned.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint ClusterResourceControl(_HRESOURCE* p0, _HNODE* p1, uint p2, void* p3, uint p4, void* p5, uint p6, uint* p7);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void free(void* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int EnableWindow(HWND__* p0, int p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void CCmdTargetConstruct(CCmdTarget* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void CCmdTargetDestruct(CCmdTarget* p0);

    /// <summary>
    /// Loads a type library from a module. The string out-parameter receives its path as a BSTR,
    /// which must be freed with SysFreeString.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int AtlLoadTypeLib(HINSTANCE__* p0, char* p1, char** p2, ITypeLib** p3);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int AtlGetPerUserRegistration(bool* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int AtlRegisterClassCategoriesHelper(_GUID* p0, ATL._ATL_CATMAP_ENTRY* p1, int p2);

    /// <summary>
    /// Secure bounded copy called by CheckedWcsncpy, which turns its error codes into exceptions.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int wcsncpy_s(char* p0, ulong p1, char* p2, ulong p3);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe AFX_MODULE_STATE* AfxGetStaticModuleState();

    /// <summary>
    /// Returns a BSTR's length in characters, read from its stored length rather than by scanning
    /// for a terminator.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint SysStringLen(char* p0);

    /// <summary>
    /// Raw byte transfer on an archive. The read returns the number of bytes actually read, which
    /// can be less than requested at the end of the data.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint ArchiveRead(CArchive* p0, void* p1, uint p2);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ArchiveWrite(CArchive* p0, void* p1, uint p2);

    /// <summary>
    /// Reads and writes element counts in the archive's compact count format. Reader and writer
    /// must use the same pair.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe ulong ArchiveReadCount(CArchive* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ArchiveWriteCount(CArchive* p0, ulong p1);

    /// <summary>
    /// Allocates and frees chained memory blocks used by MFC collections. Freeing takes the whole
    /// chain from its head.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe CPlex* PlexCreate(CPlex** p0, ulong p1, ulong p2);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void PlexFreeDataChain(CPlex* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void AfxThrowArchiveException(int p0, char* p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe CObject* RuntimeClassCreateObject(CRuntimeClass* p0);

    /// <summary>
    /// Copy-constructs a CString from another one. The assign below replaces its contents with a
    /// wide C string.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe ATL.CStringT* CStringConstruct(ATL.CStringT* p0, ATL.CStringT* p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe ATL.CStringT* CStringAssign(ATL.CStringT* p0, char* p1);

    /// <summary>
    /// Allocates a BSTR with room for the given number of characters. It is freed with
    /// SysFreeString, as FreeBstr does.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe char* SysAllocStringLen(char* p0, uint p1);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void SetAmbientActivationContext([MarshalAs(UnmanagedType.U1)] bool p0);

    /// <summary>
    /// Builds and tears down the application object in the storage given. The destructor must
    /// receive the same pointer the constructor did.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe CValriVikClResApp* AppConstruct(CValriVikClResApp* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void AppDestruct(CValriVikClResApp* p0);

    /// <summary>
    /// These registry calls return Win32 status codes, with 0 for success. A key opened or created
    /// through them must be closed with RegCloseKey.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int RegSetValueExW(HKEY__* p0, char* p1, uint p2, uint p3, byte* p4, uint p5);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int RegCloseKey(HKEY__* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int RegEnumKeyExW(HKEY__* p0, uint p1, char* p2, uint* p3, uint* p4, char* p5, uint* p6, _FILETIME* p7);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int RegOpenKeyExW(HKEY__* p0, char* p1, uint p2, uint p3, HKEY__** p4);

    /// <summary>
    /// Frees task-allocated memory, such as the string StringFromCLSID returns.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void CoTaskMemFree(void* p0);

    /// <summary>
    /// Enter and Leave must be paired on the same thread, and the section must already be set up by
    /// InitializeCriticalSection.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void EnterCriticalSection(_RTL_CRITICAL_SECTION* p0);

    /// <summary>
    /// SetStringValue uses this character count to size its registry write.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int lstrlenW(char* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint GetModuleFileNameW(HINSTANCE__* p0, char* p1, uint p2);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void LeaveCriticalSection(_RTL_CRITICAL_SECTION* p0);

    /// <summary>
    /// Builds message text from a system or module message ID. The result is the number of
    /// characters written, or 0 on failure.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint FormatMessageW(uint p0, void* p1, uint p2, uint p3, char* p4, uint p5, sbyte** p6);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int RegDeleteKeyW(HKEY__* p0, char* p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int AfxDllCanUnloadNow();

    /// <summary>
    /// InitCriticalSection wraps this call so an allocation failure becomes an HRESULT instead of
    /// an exception.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void InitializeCriticalSection(_RTL_CRITICAL_SECTION* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int RegCreateKeyExW(HKEY__* p0, char* p1, uint p2, char* p3, uint p4, uint p5, _SECURITY_ATTRIBUTES* p6, HKEY__** p7, uint* p8);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int LoadStringW(HINSTANCE__* p0, uint p1, char* p2, int p3);

    /// <summary>
    /// Formats a CLSID in its braced text form. The string it returns must be freed with
    /// CoTaskMemFree.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int StringFromCLSID(_GUID* p0, char** p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int CoCreateInstance(_GUID* p0, IUnknown* p1, uint p2, _GUID* p3, void** p4);

    /// <summary>
    /// Walks an interface map to answer a query, and writes the interface pointer through the last
    /// argument on success.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int AtlInternalQueryInterface(void* p0, ATL._ATL_INTMAP_ENTRY* p1, _GUID* p2, void** p3);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int AtlUpdateRegistryFromResourceD(HINSTANCE__* p0, char* p1, int p2, ATL._ATL_REGMAP_ENTRY* p3, IRegistrar* p4);

    /// <summary>
    /// Creates a registrar object that ATL resource-script registration works through.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int AtlCreateRegistrar(IRegistrar** p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void AtlCallTermFunc(ATL._ATL_MODULE70* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int AtlComModuleGetClassObject(ATL._ATL_COM_MODULE70* p0, _GUID* p1, _GUID* p2, void** p3);

    /// <summary>
    /// StringCchCopyW and StringCchCopyNW call this first and copy only if it returns a
    /// non-negative HRESULT.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int StringValidateDestW(char* p0, ulong p1, ulong* p2, ulong p3);

    /// <summary>
    /// Both ExtObject class getters return this same base class descriptor.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe CRuntimeClass* GetBaseObjectClass();

    /// <summary>
    /// NIStringCompareW calls this with explicit lengths and maps its result to -1, 0 or 1.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int CompareStringW(uint p0, uint p1, char* p2, int p3, char* p4, int p5);

    /// <summary>
    /// Copies at most the given number of characters and writes a terminator within the destination
    /// count.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int StringCopyWorkerW(char* p0, ulong p1, ulong* p2, char* p3, ulong p4);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* AllocateMemory(ulong p0);

    /// <summary>
    /// Cluster registry access. GetClusterResourceTypeKey returns null on failure, and every key it
    /// returns is closed with ClusterRegCloseKey.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint ClusterRegSetValue(HKEY__* p0, char* p1, uint p2, byte* p3, uint p4);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe HKEY__* GetClusterResourceTypeKey(_HCLUSTER* p0, char* p1, uint p2);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int ClusterRegCloseKey(HKEY__* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int ClusterRegQueryValue(HKEY__* p0, char* p1, uint* p2, byte* p3, uint* p4);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe uint CWndGetDlgCtrlID(CWnd* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe CWnd* CWndGetParent(CWnd* p0);

    /// <summary>
    /// Creates a control from creation info, with position, size, parent window and control ID. A
    /// nonzero result means success.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int CWndCreateControl(CWnd* p0, CControlCreationInfo* p1, uint p2, tagPOINT* p3, tagSIZE* p4, CWnd* p5, uint p6);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe IUnknown* CWndGetControlUnknown(CWnd* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe CWnd* CWndGetDlgItem(CWnd* p0, int p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void CWndScreenToClient(CWnd* p0, tagRECT* p1);

    /// <summary>
    /// WinFormsControlDestruct calls this on the control's CWnd base.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void CWndDestruct(CWnd* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int GetWindowRect(HWND__* p0, tagRECT* p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void AfxmEnsureManagedInitialization();

    /// <summary>
    /// Find returns a position, or null when the item is absent. RemoveAt must only receive a
    /// position that is still valid.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void PtrListRemoveAt(CPtrList* p0, __POSITION* p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe __POSITION* PtrListFind(CPtrList* p0, void* p1, __POSITION* p2);

    /// <summary>
    /// Builds control creation info in place, to be passed to CWndCreateControl.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe CControlCreationInfo* ControlCreationInfoConstruct(CControlCreationInfo* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ContainerAttachControlSite(COleControlContainer* p0, CWnd* p1, uint p2);

    /// <summary>
    /// Moves, sizes or reorders a window. The last argument is the set of flags that selects which
    /// of these apply.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int SetWindowPos(HWND__* p0, HWND__* p1, int p2, int p3, int p4, int p5, uint p6);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void ControlSiteOrWndDestruct(COleControlSiteOrWnd* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int CopyRect(tagRECT* p0, tagRECT* p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void AfxThrowNotSupportedException();

    /// <summary>
    /// Native entry points taking module handle, reason and reserved pointer.
    /// PostRawDllMainConstruct and PostRawDllMainDestruct call RawDllMain with reasons 1 and 0.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int InternalDllMain(HINSTANCE__* p0, uint p1, void* p2);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int AfxIsModuleDll();

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe HINSTANCE__* AfxGetInstanceHandleHelper();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int RawDllMain(HINSTANCE__* p0, uint p1, void* p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* _getFiberPtrId();

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _amsg_exit(int p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void __security_init_cookie();

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void Sleep(uint p0);

    /// <summary>
    /// Initialize and Cleanup report load failures through these. The string argument is the
    /// message last stored in the language-support root.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void ThrowModuleLoadException(string p0, Exception p1);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void ThrowModuleLoadException(string p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void AbortModuleLoad();

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void ThrowModuleLoadHandlerException(Exception p0, Exception p1);

    /// <summary>
    /// InitializeUninitializer registers DomainUnload through this.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void RegisterModuleUninitializer(EventHandler p0);

    /// <summary>
    /// Runs native runtime exit processing. UninitializeDefaultDomain calls it only when its flag
    /// is set.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _cexit();

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void terminate();

    /// <summary>
    /// Both exit list setup methods store the block through _encode_pointer. Values stored this way
    /// must go through _decode_pointer before use, and _encoded_null gives the encoded form of
    /// null.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* _encode_pointer(void* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* _decode_pointer(void* p0);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern unsafe void* _encoded_null();

    /// <summary>
    /// Raises an HRESULT as an MFC exception instead of returning it. Any code goes through,
    /// including 0 and other success codes, which end up as an OLE exception.
    /// </summary>
    internal static void ThrowHResult(int hr) {
        // The out-of-memory HRESULT raises the memory exception. Every other code goes to the OLE
        // exception, and so does this one if the first throw ever returns.
        if (hr == -2147024882) {
            AfxThrowMemoryException();
        }
        AfxThrowOleException(hr);
    }

    /// <summary>
    /// Callers get exceptions for real failures and the raw code otherwise, so they can tell a full
    /// copy (0) from the other accepted result (80).
    /// </summary>
    internal static unsafe int CheckedWcsncpy(char* _Dest, ulong _SizeInChars, char* _Source, ulong _Count) {
        // The sizes pass through unchanged, and all bounds checking is left to the library call.
        int error = wcsncpy_s(_Dest, _SizeInChars, _Source, _Count);
        switch (error) {
        // Success and 80 both count as non-errors and are returned to the caller. 12 becomes a
        // memory exception, and every other code an invalid-argument exception.
        case 0:
        case 80:
            break;
        case 12:
            AfxThrowMemoryException();
            break;
        default:
            AfxThrowInvalidArgException();
            break;
        }
        return error;
    }

    /// <summary>
    /// The first pointer-sized field of the wrapper is read as the string pointer. The field is not
    /// cleared, so the wrapper still holds the freed pointer afterwards.
    /// </summary>
    internal static unsafe void FreeBstr(ATL.CComBSTR* bstr) {
        SysFreeString(*(char**)bstr);
    }

    /// <summary>
    /// Does no work and returns 0 on every call.
    /// </summary>
    internal static int _AfxInitManaged() {
        return 0;
    }

    /// <summary>
    /// Empty body, so serializing through this hook reads and writes nothing in the archive.
    /// </summary>
    internal static unsafe void SerializeObject(CObject* obj, CArchive* ar) {
    }

    internal static unsafe void DeleteInstance(void* p) {
        delete(p);
    }

    /// <summary>
    /// Empty body: no checks are made on the object.
    /// </summary>
    internal static unsafe void AssertValidObject(CObject* obj) {
    }

    /// <summary>
    /// Empty body: nothing is written to the dump context.
    /// </summary>
    internal static unsafe void DumpObject(CObject* obj, CDumpContext* dc) {
    }

    /// <summary>
    /// Empty body, so no values move between controls and members through this hook.
    /// </summary>
    internal static unsafe void DoDataExchange(CWnd* wnd, CDataExchange* pDX) {
    }

    /// <summary>
    /// Takes a numeric template ID and forwards to the pointer-taking overload of the same name.
    /// </summary>
    internal static unsafe int CDialogCreate(CDialog* dialog, uint nIDTemplate, CWnd* pParentWnd) {
        // The resource ID is passed as a pointer whose value is the ID, so only its low 16 bits
        // survive. For example, 0x10065 becomes 0x65.
        return CDialogCreate(dialog, (char*)(ushort)nIDTemplate, pParentWnd);
    }

    /// <summary>
    /// Only the address of abr is passed to _atexit_m. abr itself is not called here.
    /// </summary>
    internal static unsafe void RegisterExitHandler() {
        _atexit_m((delegate*<void>)(&abr));
    }

    internal static unsafe uint GetFileNameOffset(char* lpszPathName) {
        // A null path gives offset 0. The offset is counted in characters and points just past the
        // last '\\', '/' or ':'. For example, "C:\\dir\\a.txt" gives 7, and a path with no
        // separator gives 0.
        if (lpszPathName == null) {
            return 0u;
        }
        // fileName moves forward each time a separator is seen, so after the loop it marks the
        // start of the last component. It stays at the start of the string when no separator
        // occurs.
        char* fileName = lpszPathName;
        char* current = lpszPathName;
        while (*current != '\0') {
            // The loop steps with CharNextW rather than ++, so multi-unit characters are never
            // split and a separator is only matched at a character boundary.
            char* next = CharNextW(current);
            char c = *current;
            if (c == '\\' || c == '/' || c == ':') {
                fileName = next;
            }
            current = next;
        }
        // Pointer subtraction on char* counts 2-byte units, not bytes. A trailing separator, as in
        // "dir\\", gives 4: the offset of the terminator, which means an empty file name.
        return (uint)(fileName - lpszPathName);
    }

    /// <summary>
    /// Returns 0 for every name and buffer without reading either one.
    /// </summary>
    internal static unsafe uint ParseUnknownProperty(CBasePropertyPage* page, char* pwszNameIn, CLUSPROP_BUFFER_HELPER* rvalueIn, ulong cbBufIn) {
        return 0u;
    }

    /// <summary>
    /// Returns null on every call, so callers must handle the absence of a property dictionary.
    /// </summary>
    internal static unsafe IDictionary<string, ValriVik.ClusterResource.ResourceProperty> GetResourceProperties(CBasePropertyPage* page) {
        return null;
    }

    /// <summary>
    /// Returns the property page class from the native getter.
    /// </summary>
    internal static unsafe CRuntimeClass* GetPageRuntimeClass() {
        return GetPropertyPageClass();
    }

    /// <summary>
    /// The page argument is not used to pick the map. The same message map comes back for any page.
    /// </summary>
    internal static unsafe AFX_MSGMAP* GetBasePageMessageMap(CBasePropertyPage* page) {
        return GetBasePageThisMessageMap();
    }

    /// <summary>
    /// Reads the object without changing or freeing the handle. Ownership stays with the root.
    /// </summary>
    internal static unsafe ValriVik.ClusterResource.IResourceType GetResourceType(msclr.co* root) {
        // The first field of the root holds the raw GCHandle value, and the target is cast to the
        // resource type interface. A target of any other type throws.
        GCHandle handle = (GCHandle)new IntPtr(*(long*)root);
        return (ValriVik.ClusterResource.IResourceType)handle.Target;
    }

    /// <summary>
    /// Reads the handle the same way as GetResourceType, so it must run on a root that FreeGcHandle
    /// has not yet zeroed.
    /// </summary>
    internal static unsafe string ResourceTypeSafeBool(msclr.co* root) {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)root);
        string result;
        // The result is one of two marker strings, not a bool, and it depends only on whether the
        // handle currently has a target.
        if (handle.Target != null) {
            result = msclr._detail_class._safe_true;
        } else {
            result = msclr._detail_class._safe_false;
        }
        return result;
    }

    /// <summary>
    /// Frees the root's handle and zeroes its field. The three FreeGcHandle overloads that follow
    /// the same steps differ only in the root's pointer type.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe void FreeGcHandle(cp* root) {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)root);
        handle.Free();
        *(long*)root = 0L;
    }

    internal static unsafe void SetResourceType(msclr.co* root, ValriVik.ClusterResource.IResourceType _new_ptr) {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)root);
        // Nothing happens when the same object is assigned again. Otherwise, the old target is
        // disposed if it supports IDisposable, so the root owns whatever it holds.
        if (handle.Target != _new_ptr) {
            // Passing null disposes the current object, if any, and leaves the root empty.
            if (handle.Target != null) {
                IDisposable disposable = handle.Target as IDisposable;
                if (disposable != null) {
                    disposable.Dispose();
                }
            }
            // The new object is stored in the existing handle, so the root's field keeps the same
            // value.
            handle.Target = _new_ptr;
        }
    }

    /// <summary>
    /// Returns 0 on success. A structured exception with code -1073741801 is caught and reported as
    /// the out-of-memory HRESULT. An exception with any other code is not caught and propagates.
    /// </summary>
    internal static unsafe int InitCriticalSection(ATL.CComCriticalSection* section) {
        int hr = -2147467259;
        try {
            InitializeCriticalSection((_RTL_CRITICAL_SECTION*)section);
            hr = 0;
        } catch when (-1073741801 == Marshal.GetExceptionCode()) {
            hr = -2147024882;
        }
        return hr;
    }

    /// <summary>
    /// Reads the calling thread's last error, so it must be called before anything else that could
    /// overwrite that value.
    /// </summary>
    internal static int HResultFromLastError() {
        uint error = GetLastError();
        uint hr;
        // Zero and values already negative as int pass through unchanged. Others keep their low 16
        // bits with the Win32-facility failure bits added. For example, 5 becomes 0x80070005.
        if ((int)error <= 0) {
            hr = error;
        } else {
            // Masking keeps only the low 16 bits, so a value such as 0x12345 becomes 0x80072345.
            hr = error & 65535u | 2147942400u;
        }
        return (int)hr;
    }

    /// <summary>
    /// Depends only on its argument and reads no thread state, unlike HResultFromLastError.
    /// </summary>
    internal static int HResultFromWin32(uint nError) {
        uint hr;
        // This is the same mapping as HResultFromLastError but takes the code directly. For
        // example, 2 becomes 0x80070002, and 0 stays 0.
        if ((int)nError <= 0) {
            hr = nError;
        } else {
            hr = nError & 65535u | 2147942400u;
        }
        return (int)hr;
    }

    /// <summary>
    /// Casts the module to its base type and forwards the other arguments unchanged.
    /// </summary>
    internal static unsafe int UpdateRegistryFromResourceD(ATL.CComModule* module, char* lpszRes, int bRegister, ATL._ATL_REGMAP_ENTRY* pMapEntries) {
        return aem((ATL.CAtlModule*)module, lpszRes, bRegister, pMapEntries);
    }

    internal static unsafe int UpdateRegistryFromResourceD(ATL.CComModule* module, uint nResID, int bRegister, ATL._ATL_REGMAP_ENTRY* pMapEntries) {
        // This uses the same 16-bit ID-as-pointer form as CDialogCreate.
        return aen((ATL.CAtlModule*)module, (char*)(ushort)nResID, bRegister, pMapEntries);
    }

    /// <summary>
    /// Returns the fixed negative code -2147467259 for any input and leaves the registry alone. The
    /// numeric-ID overload below does the same.
    /// </summary>
    internal static unsafe int UpdateRegistryFromResourceS(ATL.CComModule* module, char* lpszRes, int bRegister, ATL._ATL_REGMAP_ENTRY* pMapEntries) {
        return -2147467259;
    }

    internal static unsafe int UpdateRegistryFromResourceS(ATL.CComModule* module, uint nResID, int bRegister, ATL._ATL_REGMAP_ENTRY* pMapEntries) {
        return -2147467259;
    }

    /// <summary>
    /// Casts the module to its base type and runs module termination on it.
    /// </summary>
    internal static unsafe void ModuleTerm(ATL.af* module) {
        AtlModuleTerm((ATL.CAtlModule*)module);
    }

    /// <summary>
    /// The result is the registry call's status, so 0 means the value was written.
    /// </summary>
    internal static unsafe int SetStringValue(ATL.CRegKey* key, char* pszValueName, char* pszValue, uint dwType) {
        if (pszValue == null) {
            return 13;
        }
        // The byte count includes the terminator and is two bytes per character. For example,
        // "abc" gives (3 + 1) × 2 = 8. A null value returns 13 without touching the registry.
        return RegSetValueExW(*(HKEY__**)key, pszValueName, 0u, dwType, (byte*)pszValue, (uint)((lstrlenW(pszValue) + 1) * 2L));
    }

    internal static unsafe int RegisterProgId(char* lpszCLSID, char* lpszProgID, char* lpszUserDesc) {
        // The last argument selects the mode: 0 registers a plain ProgID with no current-version
        // ID, and 1 the version-independent one.
        return RegisterProgIdHelper(lpszCLSID, lpszProgID, null, lpszUserDesc, 0);
    }

    /// <summary>
    /// Passes the current-version ProgID through, where RegisterProgId passes null.
    /// </summary>
    internal static unsafe int RegisterVersionIndependentProgId(char* lpszCLSID, char* lpszVerIndProgID, char* lpszCurVerProgID, char* lpszUserDesc) {
        return RegisterProgIdHelper(lpszCLSID, lpszVerIndProgID, lpszCurVerProgID, lpszUserDesc, 1);
    }

    /// <summary>
    /// Returns null, so no category registration is driven from this object.
    /// </summary>
    internal static unsafe ATL._ATL_CATMAP_ENTRY* GetCategoryMap() {
        return null;
    }

    /// <summary>
    /// Returns null, so no object description is available.
    /// </summary>
    internal static unsafe char* GetObjectDescription() {
        return null;
    }

    /// <summary>
    /// Picks between two helpers by whether pv is null. In the null case, null is passed on in
    /// place of pv.
    /// </summary>
    internal static unsafe int QueryInterfaceHelper(void* pv, _GUID* riid, void** ppv) {
        int hr;
        if (pv == null) {
            hr = agh(null, riid, ppv);
        } else {
            hr = agi(pv, riid, ppv);
        }
        return hr;
    }

    /// <summary>
    /// Casts to the native extension object type and runs its destructor there. No memory is freed.
    /// </summary>
    internal static unsafe void ExtObjectDestruct(ATL.cu* obj) {
        CExtObjectDestruct((CExtObject*)obj);
    }

    /// <summary>
    /// If CompareStringW fails it returns 0, which this method returns as -2. Callers that test
    /// only for -1, 0 and 1 would miss this.
    /// </summary>
    internal static unsafe int NIStringCompareW(char* pcwszString1In, char* pcwszString2In, ulong cchIn) {
        // cchIn is narrowed to int, so a count above int.MaxValue becomes a different length,
        // possibly negative.
        int length = (int)cchIn;
        // Both strings are compared over the same fixed count, not up to a terminator. Subtracting
        // 2 maps less, equal and greater to -1, 0 and 1.
        return CompareStringW(2048u, 1u, pcwszString1In, length, pcwszString2In, length) - 2;
    }

    /// <summary>
    /// Both class getters return the same base class descriptor.
    /// </summary>
    internal static unsafe CRuntimeClass* GetExtObjectThisClass() {
        return GetBaseObjectClass();
    }

    internal static unsafe CRuntimeClass* GetExtObjectRuntimeClass() {
        return GetBaseObjectClass();
    }

    /// <summary>
    /// Copies a null-terminated string into a buffer whose size is counted in characters, and
    /// returns an HRESULT instead of throwing.
    /// </summary>
    internal static unsafe int StringCchCopyW(char* pszDest, ulong cchDest, char* pszSrc) {
        // The destination is validated first, and nothing is copied if it is rejected. The source
        // may be at most one character shorter than the destination limit.
        int hr = StringValidateDestW(pszDest, cchDest, null, 2147483647ul);
        // A negative HRESULT from validation is returned as is, with the destination untouched.
        if (hr >= 0) {
            hr = StringCopyWorkerW(pszDest, cchDest, null, pszSrc, 2147483646ul);
        }
        return hr;
    }

    /// <summary>
    /// Works like StringCchCopyW but also caps the number of source characters copied.
    /// </summary>
    internal static unsafe int StringCchCopyNW(char* pszDest, ulong cchDest, char* pszSrc, ulong cchToCopy) {
        int hr = StringValidateDestW(pszDest, cchDest, null, 2147483647ul);
        if (hr >= 0) {
            // A count above the limit is rejected with the invalid-argument code, and the
            // destination is still left as an empty string.
            if (cchToCopy > 2147483646ul) {
                hr = -2147024809;
                *pszDest = '\0';
            } else {
                // Within the limit, cchToCopy is passed straight to the worker as its copy bound.
                hr = StringCopyWorkerW(pszDest, cchDest, null, pszSrc, cchToCopy);
            }
        }
        return hr;
    }

    internal static unsafe uint RegisterCluAdminResourceTypeExtension(_HCLUSTER* hClusterIn, char* pwszResourceTypeIn, _GUID* pClsidIn) {
        uint status;
        // The same access mask is used for register and unregister. If the key cannot be opened,
        // the last error is returned, with 2 reported as 5078 instead.
        HKEY__* key = GetClusterResourceTypeKey(hClusterIn, pwszResourceTypeIn, 983103u);
        if (key == null) {
            // The last error is read right after the failed open, so no other call can replace the
            // code first.
            status = GetLastError();
            if (status == 2u) {
                status = 5078u;
            }
        } else {
            // The helper's status becomes this method's result unchanged.
            status = RegisterExtensionInKey(key, pClsidIn);
            // The key is closed whatever status the helper returned.
            ClusterRegCloseKey(key);
        }
        return status;
    }

    /// <summary>
    /// Mirrors the register method: same key, same access mask and same error mapping. Only the
    /// helper called on the open key differs.
    /// </summary>
    internal static unsafe uint UnregisterCluAdminResourceTypeExtension(_HCLUSTER* hClusterIn, char* pwszResourceTypeIn, _GUID* pClsidIn) {
        uint status;
        HKEY__* key = GetClusterResourceTypeKey(hClusterIn, pwszResourceTypeIn, 983103u);
        if (key == null) {
            status = GetLastError();
            if (status == 2u) {
                status = 5078u;
            }
        } else {
            status = UnregisterExtensionInKey(key, pClsidIn);
            ClusterRegCloseKey(key);
        }
        return status;
    }

    internal static unsafe CObject* CreateParamsPage() {
        // Raw storage of 496 bytes is taken for the page and then constructed in place. If
        // construction throws, the finally block hands the memory back through DeleteInstance, so
        // a failed constructor never leaks it.
        CValriVikParamsPage* memory = (CValriVikParamsPage*)@new(496ul);
        bool constructed = false;
        CValriVikParamsPage* page;
        try {
            // If the allocator returns null, page is null too and the method returns null without
            // throwing.
            if (memory != null) {
                page = ParamsPageConstruct(memory);
            } else {
                page = null;
            }
            // Set only once construction has returned, so the finally block can tell a normal exit
            // from an exception.
            constructed = true;
        } finally {
            if (!constructed) {
                ___CxxCallUnwindDelDtor((delegate*<void*, void>)(&DeleteInstance), memory);
            }
        }
        // The page comes back as its base object pointer, and the caller now owns the memory.
        return (CObject*)page;
    }

    /// <summary>
    /// Returns the parameters page class descriptor from the native getter.
    /// </summary>
    internal static unsafe CRuntimeClass* GetParamsPageRuntimeClass() {
        return GetParamsPageThisClass();
    }

    /// <summary>
    /// Runs the window destructor on the control's CWnd base. The memory itself is not freed here.
    /// </summary>
    internal static unsafe void WinFormsControlDestruct(Microsoft.VisualC.MFC.CWinFormsControl* control) {
        CWndDestruct((CWnd*)control);
    }

    internal static unsafe void OnValueChanged(CValriVikParamsPage* page, object sender, EventArgs e) {
        // Any value change marks the page modified, with no check of whether the value actually
        // differs.
        CPropertyPageSetModified((CPropertyPage*)page, 1);
    }

    /// <summary>
    /// Same steps as the other FreeGcHandle overloads: free the handle, then zero the field so it
    /// no longer refers to it.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe void FreeGcHandle(ch* root) {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)root);
        handle.Free();
        *(long*)root = 0L;
    }

    [DebuggerStepThrough]
    internal static unsafe void FreeGcHandle(ci* root) {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)root);
        handle.Free();
        *(long*)root = 0L;
    }

    internal static unsafe void SetResourceProperties(msclr.cg* root, IDictionary<string, ValriVik.ClusterResource.ResourceProperty> _new_ptr) {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)root);
        // This follows the same ownership rule as SetResourceType: replacing the dictionary
        // disposes the old one if it is disposable, and reassigning the same instance leaves it
        // alone.
        if (handle.Target != _new_ptr) {
            if (handle.Target != null) {
                IDisposable disposable = handle.Target as IDisposable;
                if (disposable != null) {
                    disposable.Dispose();
                }
            }
            handle.Target = _new_ptr;
        }
    }

    internal static unsafe PostRawDllMain* PostRawDllMainConstruct(PostRawDllMain* obj) {
        // Constructing this object runs the raw entry point as a process attach, and destroying it
        // runs it as a detach. The order of construction and destruction therefore sets the order
        // of these calls.
        RawDllMain(null, 1u, null);
        // The object is returned unchanged, and nothing in it is written.
        return obj;
    }

    /// <summary>
    /// Runs the detach-time call. It takes no object, so it can run after the object's storage is
    /// gone.
    /// </summary>
    internal static unsafe void PostRawDllMainDestruct() {
        RawDllMain(null, 0u, null);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsSafeToInitialize() {
        // All-ones means no native entry reason was recorded, and that counts as safe. Otherwise,
        // initializing is refused only while the native entry point is running for reason 1 or 0,
        // unless a second reason has been recorded.
        if (__native_dllmain_reason == uint.MaxValue) {
            return true;
        }
        if (__native_vcclrit_reason != uint.MaxValue) {
            return true;
        }
        return __native_dllmain_reason != 1u && __native_dllmain_reason != 0u;
    }

    internal static unsafe int NoOpCallback(void* cookie) {
        // The callback always returns 0. The keep-alive call gives it a managed body without side
        // effects.
        GC.KeepAlive(int.MaxValue);
        return 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool NeedsInitialization() {
        // Initialization is needed when either path applies and its completion flag is still
        // clear. The second path also requires native start-up to be in its uninitialized state.
        return (ajh() && !aag) || (aji() && !aaj && __native_startup_state == __enative_startup_state.__uninitialized);
    }

    /// <summary>
    /// Clearing this makes DomainUnload skip its teardown until the flag is set again.
    /// </summary>
    internal static void ResetDomainInitialized() {
        domainInitialized = 0;
    }

    /// <summary>
    /// Clearing this lets the next DomainUnload pass its exchange again, so teardown can run once
    /// more.
    /// </summary>
    internal static void ResetDomainUninitialized() {
        domainUninitialized = 0;
    }

    /// <summary>
    /// Puts the flag back to false. No other state is reset with it.
    /// </summary>
    internal static void ResetInitialized() {
        initialized = false;
    }

    /// <summary>
    /// Each reset below returns one progress state to NotStarted and leaves the others as they are.
    /// </summary>
    internal static void ResetInitState() {
        initState = CrtImplementationDetails.Progress.State.NotStarted;
    }

    internal static void ResetVtableInitState() {
        vtableInitState = CrtImplementationDetails.Progress.State.NotStarted;
    }

    internal static void ResetPerAppDomainInitState() {
        perAppDomainInitState = CrtImplementationDetails.Progress.State.NotStarted;
    }

    internal static void ResetNativeInitState() {
        nativeInitState = CrtImplementationDetails.Progress.State.NotStarted;
    }

    /// <summary>
    /// The support object is used as a string root, so GcRootConstruct must have run on it before
    /// this call.
    /// </summary>
    internal static unsafe void InitializeDefaultAppDomain(CrtImplementationDetails.LanguageSupport* support) {
        // The message is stored before the step it describes, so a failure in that step reports
        // this text.
        GcRootAssign((StringGcRoot*)support, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        InitializeDefaultAppDomainCore();
    }

    [DebuggerStepThrough]
    internal static unsafe void InitializeUninitializer(CrtImplementationDetails.LanguageSupport* support) {
        GcRootAssign((StringGcRoot*)support, "The C++ module failed to load during registration for the unload events.\n");
        // DomainUnload becomes the handler, and it runs the per-domain teardown when the event
        // fires.
        RegisterModuleUninitializer(new EventHandler(DomainUnload));
    }

    /// <summary>
    /// Runs the per-domain exit callbacks. Cleanup calls this when loading fails after the counter
    /// was raised.
    /// </summary>
    internal static void UninitializeAppDomain() {
        _app_exit_callback();
    }

    /// <summary>
    /// Returns 0 in every case, whichever steps ran.
    /// </summary>
    internal static unsafe int UninitializeDefaultDomain(void* cookie) {
        _exit_callback();
        // The flags are cleared after the exit callbacks run. Native runtime exit runs only when
        // the flag checked here is set, and the start-up state is then put back to uninitialized
        // so a later load can start again.
        aag = false;
        if (aan) {
            _cexit();
            __native_startup_state = __enative_startup_state.__uninitialized;
            aan = false;
        }
        aaj = false;
        return 0;
    }

    [PrePrepareMethod]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static void DomainUnload(object source, EventArgs arguments) {
        // Runs the teardown at most once per domain: the exchange lets only the first caller past,
        // and only if the domain finished initializing.
        if (domainInitialized != 0 && Interlocked.Exchange(ref domainUninitialized, 1) == 0) {
            // The shared counter drops for every domain that unloads, and only the domain that
            // takes it to zero runs the process-wide step below.
            bool lastDomain = Interlocked.Decrement(ref allDomainsCount) == 0;
            // Per-domain callbacks run before the process-wide step, whether or not this is the
            // last domain.
            _app_exit_callback();
            if (lastDomain) {
                akb();
            }
        }
    }

    /// <summary>
    /// Any exception raised while undoing goes to ThrowModuleLoadHandlerException together with
    /// innerException, the load exception that started the cleanup.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [DebuggerStepThrough]
    internal static unsafe void Cleanup(CrtImplementationDetails.LanguageSupport* support, Exception innerException) {
        try {
            // This undoes the increment made in Initialize, so the count stays balanced when
            // loading fails partway.
            bool lastDomain = Interlocked.Decrement(ref allDomainsCount) == 0;
            UninitializeAppDomain();
            if (lastDomain) {
                akb();
            }
        } catch (Exception ex) {
            ThrowModuleLoadHandlerException(innerException, ex);
        } catch {
            // Exceptions not derived from Exception arrive here and are reported with null as the
            // second exception.
            ThrowModuleLoadHandlerException(innerException, null);
        }
    }

    [DebuggerStepThrough]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static unsafe void Initialize(CrtImplementationDetails.LanguageSupport* support) {
        // Cleanup is only valid once the counter has been raised, and this flag records whether
        // that happened.
        bool counted = false;
        // Prepares the constrained region ahead of time, so the handlers below can run without
        // further JIT work when a failure occurs.
        RuntimeHelpers.PrepareConstrainedRegions();
        try {
            // The message held in the root is what gets reported if loading fails from here on;
            // later steps overwrite it with more specific text.
            GcRootAssign((StringGcRoot*)support, "The C++ module failed to load.\n");
            RuntimeHelpers.PrepareConstrainedRegions();
            // The empty try with the increment in the finally keeps the increment from being cut
            // off by an asynchronous abort. Inside the constrained region, the counter and the
            // flag are therefore set together or not at all.
            try {
            } finally {
                Interlocked.Increment(ref allDomainsCount);
                counted = true;
            }
            // The core work runs after the count is raised, so any failure inside it leads to
            // Cleanup before the load exception is thrown.
            InitializeCore(support);
        } catch (Exception ex) {
            if (counted) {
                Cleanup(support, ex);
            }
            // The load failure is always rethrown after cleanup, carrying the last message stored
            // in the root.
            ThrowModuleLoadException(GcRootGet((StringGcRoot*)support), ex);
        } catch {
            if (counted) {
                Cleanup(support, null);
            }
            ThrowModuleLoadException(GcRootGet((StringGcRoot*)support), null);
        }
    }

    /// <summary>
    /// Sets up the embedded string root. It must run before Initialize, which stores its failure
    /// messages in that root.
    /// </summary>
    internal static unsafe CrtImplementationDetails.LanguageSupport* LanguageSupportConstruct(CrtImplementationDetails.LanguageSupport* support) {
        GcRootConstruct((StringGcRoot*)support);
        return support;
    }

    /// <summary>
    /// Frees the handle made in LanguageSupportConstruct. Construct and destruct must each run
    /// exactly once per object.
    /// </summary>
    internal static unsafe void LanguageSupportDestruct(CrtImplementationDetails.LanguageSupport* support) {
        FreeGcHandle((StringGcRoot*)support);
    }

    [DebuggerStepThrough]
    internal static unsafe StringGcRoot* GcRootConstruct(StringGcRoot* root) {
        // The handle is allocated with no target, so every later Assign or Get needs this to have
        // run first. The raw handle value is stored in the first pointer-sized field of the root.
        IntPtr handle = (IntPtr)GCHandle.Alloc(null);
        *(void**)root = handle.ToPointer();
        return root;
    }

    [DebuggerStepThrough]
    internal static unsafe void FreeGcHandle(StringGcRoot* root) {
        // The handle is freed and the field zeroed. Using the same root again after this is
        // invalid, and freeing it twice would hit a zero handle.
        GCHandle handle = (GCHandle)new IntPtr(*(long*)root);
        handle.Free();
        *(long*)root = 0L;
    }

    /// <summary>
    /// The target is replaced in place. The handle and the root's field are unchanged, so no new
    /// handle is allocated.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe StringGcRoot* GcRootAssign(StringGcRoot* root, string t) {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)root);
        handle.Target = t;
        return root;
    }

    internal static unsafe string GcRootGet(StringGcRoot* root) {
        GCHandle handle = (GCHandle)new IntPtr(*(long*)root);
        // The cast assumes that only strings are ever stored in this root.
        return (string)handle.Target;
    }

    [DebuggerStepThrough]
    internal static unsafe ValueType GetLockHandle() {
        // A null handle gives a null result rather than an empty GCHandle value, so callers can
        // test it for null.
        if (lockHandle != null) {
            return GCHandle.FromIntPtr(new IntPtr(lockHandle));
        }
        return null;
    }

    /// <summary>
    /// The lock counts as created exactly when GetLockObject returns non-null.
    /// </summary>
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsLockInitialized() {
        return GetLockObject() != null;
    }

    [DebuggerStepThrough]
    internal static unsafe void InitializeLock() {
        // The first call creates the lock object and zeroes the count. Every call, including the
        // first, raises the count by one, so each call must be matched by ReleaseLock.
        if (!IsLockInitialized()) {
            object lockObject = new object();
            // lockHandle is cleared before SetLockObject is called for the new object.
            lockHandle = null;
            SetLockObject(lockObject);
            // The count is zeroed only when the lock is created. The increment below then makes it
            // 1 for the first caller.
            lockRefCount = 0;
        }
        lockRefCount = lockRefCount + 1;
    }

    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool EnterLock() {
        bool entered = false;
        // Enter and exit do nothing and return false if the lock was never created. Callers must
        // use the return value to pair them.
        if (IsLockInitialized()) {
            Monitor.Enter(GetLockObject());
            entered = true;
        }
        return entered;
    }

    /// <summary>
    /// Mirrors EnterLock. Calling it without a matching successful EnterLock on the same thread
    /// makes Monitor.Exit throw.
    /// </summary>
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool ExitLock() {
        bool exited = false;
        if (IsLockInitialized()) {
            Monitor.Exit(GetLockObject());
            exited = true;
        }
        return exited;
    }

    /// <summary>
    /// Raises the reference count as a side effect, so each call needs a matching ReleaseLock even
    /// when only the result is wanted.
    /// </summary>
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool EnsureLockInitialized() {
        InitializeLock();
        return IsLockInitialized();
    }

    [DebuggerStepThrough]
    internal static void ReleaseLock() {
        // The lock is released only when the last holder lets go. Extra calls take the count below
        // zero and the release never runs.
        lockRefCount = lockRefCount - 1;
        // After two InitializeLock calls the count is 2. The first ReleaseLock takes it to 1, and
        // the second takes it to 0 and destroys the lock.
        if (lockRefCount == 0) {
            DestroyLock();
        }
    }

    [DebuggerStepThrough]
    internal static unsafe int _initatexit_m() {
        int result = 0;
        // The exit list is set up only when the lock exists. On failure the result is 0 and the
        // list pointers are left untouched.
        if (EnsureLockInitialized()) {
            // AllocHGlobal throws on failure rather than returning zero, so no null check follows.
            IntPtr memory = Marshal.AllocHGlobal(256);
            // The list starts with room for 32 entries in 256 bytes (32 × 8-byte pointers). Only
            // the encoded pointer is stored, and begin and end start equal, which means the list
            // is empty.
            __onexitbegin_m = (delegate*<void>*)_encode_pointer(memory.ToPointer());
            __onexitend_m = __onexitbegin_m;
            __exit_list_size = 32ul;
            result = 1;
        }
        return result;
    }

    [DebuggerStepThrough]
    internal static unsafe int _initatexit_app_domain() {
        // Unlike the process-wide version, this one reports success even when the lock could not
        // be set up, leaving the list unallocated.
        if (EnsureLockInitialized()) {
            // Uses the same 256-byte, 32-entry layout as the process-wide list, but stores it in
            // this type's per-domain fields.
            IntPtr memory = Marshal.AllocHGlobal(256);
            __onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(memory.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32ul;
        }
        return 1;
    }

    /// <summary>
    /// Finds the module through a type defined in it, so the handle refers to this module and not
    /// to a caller's.
    /// </summary>
    [DebuggerStepThrough]
    internal static ModuleHandle GetThisModuleHandle() {
        return typeof(CrtImplementationDetails.ThisModule).Module.ModuleHandle;
    }

    /// <summary>
    /// The incoming value is a metadata token, not a callable pointer. It is resolved against this
    /// module and turned back into a native function pointer.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken) {
        ModuleHandle module = GetThisModuleHandle();
        // The cast keeps only the low 32 bits of the value as the token.
        RuntimeMethodHandle method = module.ResolveMethodHandle((int)(nint)methodToken);
        IntPtr pointer = method.GetFunctionPointer();
        return (delegate*<void*>)pointer.ToPointer();
    }
}
