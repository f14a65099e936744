/*
 * Declares fieldless native struct types, imports from one native module, an event connection
 * value and disposable handle classes. Each struct has an explicit size of four bytes and is
 * marked as a native C++ class, so managed code can hold pointers to it but has no members to
 * read. The imports in Module1 and NativeMethods are Cdecl calls into the module named by
 * Module1.NativeModule. EventConnection stores a single pointer that Disconnect and Dispose clear.
 * The handle classes implement IDisposable with empty bodies.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.VisualC;

// Opaque native objects of the engine's native layer. The managed engine (src/Engine) never creates
// one, so every pointer to them stays null and the handles that own them have nothing to free.

[StructLayout(LayoutKind.Sequential, Size = 4)] [NativeCppClass] public struct NativeObject { }
/// <summary>
/// Same shape as NativeObject. With no fields, the size comes only from the explicit Size of 4, so
/// pointer arithmetic and copies of these types use four bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)] [NativeCppClass] public struct NativeUser { }
[StructLayout(LayoutKind.Sequential, Size = 4)] [NativeCppClass] public struct NativeUserDomain { }
[StructLayout(LayoutKind.Sequential, Size = 4)] [NativeCppClass] public struct NativeStatus { }
[StructLayout(LayoutKind.Sequential, Size = 4)] [NativeCppClass] public struct NativeMyself { }
[StructLayout(LayoutKind.Sequential, Size = 4)] [NativeCppClass] public struct NativeMediaDevice { }
/// <summary>
/// These three declarations follow the same four-byte, fieldless pattern; nothing in the code shown
/// gives them members or conversions.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)] [NativeCppClass] public struct CountedSlotA { }
[StructLayout(LayoutKind.Sequential, Size = 4)] [NativeCppClass] public struct CountedSlotWz { }
[StructLayout(LayoutKind.Sequential, Size = 4)] [NativeCppClass] public struct CountedSlotTj { }
[StructLayout(LayoutKind.Sequential, Size = 4)] [NativeCppClass] public struct HandleTi { }
[StructLayout(LayoutKind.Sequential, Size = 4)] [NativeCppClass] public struct HandleTd { }
[StructLayout(LayoutKind.Sequential, Size = 4)] [NativeCppClass] public struct NativeAlertList { }
[StructLayout(LayoutKind.Sequential, Size = 4)] [NativeCppClass] public struct NativeBuddyList { }
[StructLayout(LayoutKind.Sequential, Size = 4)] [NativeCppClass] public struct NativeGroupList { }
[StructLayout(LayoutKind.Sequential, Size = 4)] [NativeCppClass] public struct NativeImSession { }
[StructLayout(LayoutKind.Sequential, Size = 4)] [NativeCppClass] public struct NativeChannel { }
[StructLayout(LayoutKind.Sequential, Size = 4)] [NativeCppClass] public struct NativeMessage { }
[StructLayout(LayoutKind.Sequential, Size = 4)] [NativeCppClass] public struct NativeParticipant { }
[StructLayout(LayoutKind.Sequential, Size = 4)] [NativeCppClass] public struct NativeNewChannel { }
[StructLayout(LayoutKind.Sequential, Size = 4)] [NativeCppClass] public struct NativeChannelError { }
[StructLayout(LayoutKind.Sequential, Size = 4)] [NativeCppClass] public struct NativeBuddyGroup { }
[StructLayout(LayoutKind.Sequential, Size = 4)] [NativeCppClass] public struct NativeIgnoreEntry { }
[StructLayout(LayoutKind.Sequential, Size = 4)] [NativeCppClass] public struct ep { }

/// <summary>
/// The natives that the in-build files name (the rest of Module1 is in Module1.cs, out of the build).
/// Only the handles call them, and only for a pointer that is set, which the managed engine never does.
/// </summary>
internal partial class Module1
{
	/// <summary>
	/// Both Module1 and NativeMethods name the module through this constant, so a different file
	/// name needs one edit. The runtime loads the module when an import is first called, so a
	/// missing file surfaces as DllNotFoundException at that call rather than at startup.
	/// </summary>
	internal const string NativeModule = "BralaNexNative.dll";

	/// <summary>
	/// Cdecl means the caller cleans up the stack, as C exports expect. SetLastError lets
	/// Marshal.GetLastWin32Error read the native error code right after the call.
	/// SuppressUnmanagedCodeSecurity skips the runtime's per-call permission check for unmanaged
	/// code. The void* parameter makes this callable only from an unsafe context.
	/// </summary>
	[DllImport(NativeModule, CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void delete(void* p0);

	/// <summary>
	/// Written on one line but with the same three attributes as delete; the int is passed by
	/// value.
	/// </summary>
	[DllImport(NativeModule, CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity] public static extern void hik(int p0);
	[DllImport(NativeModule, CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity] public static extern void hij();
	/// <summary>
	/// IntPtr parameters, unlike the void* ones below, can be passed without an unsafe context.
	/// </summary>
	[DllImport(NativeModule, CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity] public static extern void hge(System.IntPtr p0);
	/// <summary>
	/// This static import is separate from EventConnection.Disconnect, which only clears a managed
	/// field and makes no native call.
	/// </summary>
	[DllImport(NativeModule, CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity] public static extern void Disconnect(System.IntPtr p0);
	[DllImport(NativeModule, CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity] public static extern void DisconnectEvent(System.IntPtr p0);
	[DllImport(NativeModule, CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity] public static extern void UnbindPropertyChanged(System.IntPtr p0);
	/// <summary>
	/// Each import from here to fhe takes one raw pointer, so callers need unsafe code and must
	/// pass a pointer the native side accepts.
	/// </summary>
	[DllImport(NativeModule, CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity] public unsafe static extern void cou(void* p0);
	[DllImport(NativeModule, CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity] public unsafe static extern void cmm(void* p0);
	[DllImport(NativeModule, CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity] public unsafe static extern void cmu(void* p0);
	[DllImport(NativeModule, CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity] public unsafe static extern void cmx(void* p0);
	[DllImport(NativeModule, CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity] public unsafe static extern void cne(void* p0);
	[DllImport(NativeModule, CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity] public unsafe static extern void cnl(void* p0);
	[DllImport(NativeModule, CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity] public unsafe static extern void cnu(void* p0);
	[DllImport(NativeModule, CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity] public unsafe static extern void cob(void* p0);
	[DllImport(NativeModule, CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity] public unsafe static extern void coi(void* p0);
	[DllImport(NativeModule, CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity] public unsafe static extern void com(void* p0);
	[DllImport(NativeModule, CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity] public unsafe static extern void coq(void* p0);
	[DllImport(NativeModule, CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity] public unsafe static extern void cpa(void* p0);
	[DllImport(NativeModule, CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity] public unsafe static extern void cpi(void* p0);
	[DllImport(NativeModule, CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity] public unsafe static extern void fev(void* p0);
	[DllImport(NativeModule, CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity] public unsafe static extern void ffb(void* p0);
	[DllImport(NativeModule, CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity] public unsafe static extern void fgi(void* p0);
	[DllImport(NativeModule, CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity] public unsafe static extern void fgf(void* p0);
	[DllImport(NativeModule, CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity] public unsafe static extern void fhe(void* p0);
	/// <summary>
	/// The two pointers go to the native side unchanged and in the order given; swapping them at a
	/// call site changes which object the native code receives first.
	/// </summary>
	[DllImport(NativeModule, CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity] public unsafe static extern void AssignYe(void* p0, void* p1);
	[DllImport(NativeModule, CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity] public unsafe static extern void AssignYf(void* p0, void* p1);
	[DllImport(NativeModule, CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity] public unsafe static extern void AssignYj(void* p0, void* p1);
	[DllImport(NativeModule, CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity] public unsafe static extern void AssignYk(void* p0, void* p1);
	[DllImport(NativeModule, CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity] public unsafe static extern void AssignYo(void* p0, void* p1);
}

namespace BralaNex
{
	/// <summary>
	/// Unlike Module1, which sits in the global namespace, this holder is inside BralaNex, but its
	/// one import uses the same module constant and attributes.
	/// </summary>
	internal static class NativeMethods
	{
		[DllImport(Module1.NativeModule, CallingConvention = CallingConvention.Cdecl, SetLastError = true), MethodImpl(MethodImplOptions.Unmanaged), SuppressUnmanagedCodeSecurity] public static extern void Unadvise(System.IntPtr p0);
	}

	/// <summary>
	/// Link of one event to its native source. The managed engine raises the events through raise_X
	/// directly, so no connection is ever set: IsSet is false and disconnecting does nothing.
	/// </summary>
	public struct EventConnection : System.IDisposable
	{
		/// <summary>
		/// A default EventConnection has this field at IntPtr.Zero, which IsSet reports as not set.
		/// </summary>
		private System.IntPtr m_target;

		/// <summary>
		/// MarshalAs U1 makes the bool cross into native code as one byte if the method is called
		/// through interop.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsSet()
		{
			return m_target != System.IntPtr.Zero;
		}

		/// <summary>
		/// Only clears the field and makes no native call. Because EventConnection is a struct,
		/// calling this on a copy leaves the original's pointer unchanged.
		/// </summary>
		public void Disconnect()
		{
			m_target = System.IntPtr.Zero;
		}

		/// <summary>
		/// Delegates to Disconnect, so a using block clears the pointer. A second Dispose just
		/// writes zero again.
		/// </summary>
		public void Dispose()
		{
			Disconnect();
		}

		/// <summary>
		/// SpecialName plus the op_ prefix marks this as an operator-style member. It takes the
		/// connection by value and returns the stored pointer, which is IntPtr.Zero for a default
		/// or disconnected value.
		/// </summary>
		[SpecialName]
		public static System.IntPtr op_MemberSelection(EventConnection connection)
		{
			return connection.m_target;
		}
	}

	/// <summary>
	/// Handles of the native objects behind these classes; there is no native object, so releasing is a no-op.
	/// </summary>
	internal class EmbeddedChannel : System.IDisposable { public void Dispose() { } }
	/// <summary>
	/// Like EmbeddedChannel, this handle has an empty Dispose, so it can be disposed any number of
	/// times, or used in a using block, with no effect.
	/// </summary>
	internal class NativeIMMessage : System.IDisposable { public void Dispose() { } }
	internal class MediaSessionHandle : System.IDisposable { public void Dispose() { } }
	internal class NativeFileTransfer : System.IDisposable { public void Dispose() { } }
	internal class NativeFileMessage : System.IDisposable { public void Dispose() { } }
	/// <summary>
	/// This handle and the next also dispose to nothing; the classes hold no fields, so there is no
	/// state to release.
	/// </summary>
	internal class ResourceHolder : System.IDisposable { public void Dispose() { } }
	internal class ResourceHandle : System.IDisposable { public void Dispose() { } }
}
