using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1
{
	[DllImport("", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void delete(void* p0);

	/// <summary>
	/// Fills a three-word range at offsets 4 (start), 8 (current end) and 12 (capacity end) of
	/// storage. It returns false, with all three words zero, when no space is requested. Example:
	/// _Capacity 10 gives start = current = buffer and capacity end = buffer + 40 bytes, which is
	/// an empty range with room for ten 4-byte pointers.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool AllocateTrackableStorage(std.hd* storage, uint _Capacity)
	{
		*(int*)((byte*)storage + 4) = 0;
		*(int*)((byte*)storage + 8) = 0;
		*(int*)((byte*)storage + 12) = 0;
		bool result;
		// A zero capacity allocates nothing. Callers can rely on the three words already being
		// cleared above.
		if (_Capacity == 0U)
		{
			result = false;
		}
		else
		{
			// 1073741823 is the largest count whose byte size (count shifted left by 2) still fits
			// in 32 bits; 1073741823 * 4 = 4294967292. Larger counts go to daa before any
			// allocation.
			if (1073741823U < _Capacity)
			{
				daa();
			}
			// Start and current end both point at the new buffer, so the range begins empty. The
			// capacity end is the start plus capacity * 4 bytes.
			boost.signals.trackable** buffer = czz(_Capacity, 0);
			*(int*)((byte*)storage + 4) = (int)buffer;
			*(int*)((byte*)storage + 8) = (int)buffer;
			*(int*)((byte*)storage + 12) = (int)((byte*)buffer + (ulong)((ulong)_Capacity << 2));
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Frees the buffer recorded at offset 4, if there is one, then clears all three words. A
	/// second call finds 0 and frees nothing.
	/// </summary>
	internal unsafe static void ReleaseTrackableStorage(std.hd* storage)
	{
		uint buffer = (uint)(*(int*)((byte*)storage + 4));
		if (buffer != 0U)
		{
			delete((void*)buffer);
		}
		*(int*)((byte*)storage + 4) = 0;
		*(int*)((byte*)storage + 8) = 0;
		*(int*)((byte*)storage + 12) = 0;
	}

	internal unsafe static boost.AnyHolder* AnyFromGz(boost.AnyHolder* holder, boost.gz* value)
	{
		boost.AnyHolder.fl* storage = (boost.AnyHolder.fl*)@new(16U);
		bool constructed = false;
		boost.AnyHolder.fl* content;
		try
		{
			if (storage != null)
			{
				content = cye(storage, value);
				constructed = true;
			}
			else
			{
				content = null;
				constructed = true;
			}
		}
		finally
		{
			// constructed stays false only when cye throws. In that case the raw block is freed
			// here and the exception keeps propagating, so a failed construction leaks nothing.
			if (!constructed)
			{
				delete((void*)storage);
			}
		}
		*(int*)holder = (int)content;
		return holder;
	}

	/// <summary>
	/// Same pattern as AnyFromGz, but for ha values: a 16-byte block constructed through cyh, with
	/// its pointer written to the holder's first word.
	/// </summary>
	internal unsafe static boost.AnyHolder* AnyFromHa(boost.AnyHolder* holder, boost.ha* value)
	{
		boost.AnyHolder.fm* storage = (boost.AnyHolder.fm*)@new(16U);
		bool constructed = false;
		boost.AnyHolder.fm* content;
		try
		{
			if (storage != null)
			{
				content = cyh(storage, value);
				constructed = true;
			}
			else
			{
				content = null;
				constructed = true;
			}
		}
		finally
		{
			if (!constructed)
			{
				delete((void*)storage);
			}
		}
		*(int*)holder = (int)content;
		return holder;
	}

	/// <summary>
	/// Exchanges the two 4-byte words of self and other: the word at offset 0 first, then the word
	/// at offset 4. No helper is called, so no counts change.
	/// </summary>
	internal unsafe static void SwapSharedSlot(boost.he* self, boost.he* other)
	{
		int slotData = *(int*)self;
		*(int*)self = *(int*)other;
		*(int*)other = slotData;
		int counter = *(int*)((byte*)other + 4);
		*(int*)((byte*)other + 4) = *(int*)((byte*)self + 4);
		*(int*)((byte*)self + 4) = counter;
	}

	/// <summary>
	/// Makes a new 16-byte holder from the value held 4 bytes into source, through the same cye
	/// call that AnyFromGz uses. It returns null if allocation returns null.
	/// </summary>
	internal unsafe static boost.AnyHolder.placeholder* CloneAnyHolderFl(boost.AnyHolder.fl* source)
	{
		boost.AnyHolder.fl* storage = (boost.AnyHolder.fl*)@new(16U);
		bool constructed = false;
		boost.AnyHolder.fl* content;
		try
		{
			if (storage != null)
			{
				content = cye(storage, (boost.gz*)((byte*)source + 4));
				constructed = true;
			}
			else
			{
				content = null;
				constructed = true;
			}
		}
		finally
		{
			if (!constructed)
			{
				delete((void*)storage);
			}
		}
		return (boost.AnyHolder.placeholder*)content;
	}

	/// <summary>
	/// Counterpart of CloneAnyHolderFl for fm holders. The value 4 bytes into source is copied
	/// through cyh.
	/// </summary>
	internal unsafe static boost.AnyHolder.placeholder* CloneAnyHolderFm(boost.AnyHolder.fm* source)
	{
		boost.AnyHolder.fm* storage = (boost.AnyHolder.fm*)@new(16U);
		bool constructed = false;
		boost.AnyHolder.fm* content;
		try
		{
			if (storage != null)
			{
				content = cyh(storage, (boost.ha*)((byte*)source + 4));
				constructed = true;
			}
			else
			{
				content = null;
				constructed = true;
			}
		}
		finally
		{
			if (!constructed)
			{
				delete((void*)storage);
			}
		}
		return (boost.AnyHolder.placeholder*)content;
	}

	/// <summary>
	/// The three words of self are zeroed before cyq runs, so cyq always starts from an all-zero
	/// target rather than leftover memory.
	/// </summary>
	[SpecialName]
	internal unsafe static boost.gz* CopyGz(boost.gz* self, boost.gz* f)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		cyq(self, f);
		return self;
	}

	/// <summary>
	/// Same as CopyGz for ha, with cyr doing the copy after the 12 bytes are cleared.
	/// </summary>
	[SpecialName]
	internal unsafe static boost.ha* CopyHa(boost.ha* self, boost.ha* f)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		cyr(self, f);
		return self;
	}

	/// <summary>
	/// The word at offset 12 of pair is treated as a slot data pointer and handed to
	/// DeleteSlotData. A zero word therefore does nothing.
	/// </summary>
	internal unsafe static void DisposeConnectionSlotData(boost.detail.hf* pair)
	{
		DeleteSlotData((boost.signals.detail.slot_base.data_t*)(*(int*)((byte*)pair + 12)));
	}

	/// <summary>
	/// Returns null whatever type is asked for.
	/// </summary>
	internal unsafe static void* GetDeleter(boost.detail.hf* pair, type_info* type)
	{
		return null;
	}

	/// <summary>
	/// Null input is ignored. Otherwise czs runs on x first and only then is its memory freed, so
	/// czs never sees released memory.
	/// </summary>
	internal unsafe static void DeleteSlotData(boost.signals.detail.slot_base.data_t* x)
	{
		bool hasData = x != null;
		if (hasData)
		{
			czs(x);
			delete((void*)x);
		}
	}

	/// <summary>
	/// Constructs a copy of _Val in place at _Ptr through cwc. A null _Ptr makes the call do
	/// nothing.
	/// </summary>
	internal unsafe static void ConstructFr(boost.BindImpl.fr* _Ptr, boost.BindImpl.fr* _Val)
	{
		boost.BindImpl.fr* target;
		void* place = target = _Ptr;
		bool constructed = false;
		try
		{
			if (_Ptr == null)
			{
				constructed = true;
			}
			else
			{
				cwc(_Ptr, _Val);
				constructed = true;
			}
		}
		finally
		{
			// Reached only if cwc throws. The two-argument delete it calls has an empty body, so
			// the memory at _Ptr is left as it is.
			if (!constructed)
			{
				delete((void*)target, place);
			}
		}
	}

	/// <summary>
	/// The word at offset 4 is handed to clo only when it is non-zero, so a structure with no count
	/// attached is left untouched.
	/// </summary>
	internal unsafe static void ReleaseHvCount(boost.hv* self)
	{
		uint counter = (uint)(*(int*)((byte*)self + 4));
		bool hasCounter = counter != 0U;
		if (hasCounter)
		{
			clo((ulong)counter);
		}
	}

	/// <summary>
	/// Empty body. The placement-style cleanup calls in the Construct* methods end here.
	/// </summary>
	internal unsafe static void delete(void* a, void* c)
	{
	}

	/// <summary>
	/// Stores kind in the first word and clears the two words of the hv value that follows at
	/// offset 4.
	/// </summary>
	internal unsafe static boost.signals.detail.stored_group* InitStoredGroup(boost.signals.detail.stored_group* group, boost.signals.detail.stored_group.storage_kind kind)
	{
		*(int*)group = (int)kind;
		boost.hv* groupValue = (boost.hv*)((byte*)group + 4);
		*(int*)groupValue = 0;
		*(int*)((byte*)groupValue + 4) = 0;
		return group;
	}

	/// <summary>
	/// Copies the first word as is and copies the count at offset 4 through cln, which receives
	/// both count locations.
	/// </summary>
	[SpecialName]
	internal unsafe static boost.he* CopySharedHe(boost.he* self, boost.he* source)
	{
		*(int*)self = *(int*)source;
		cln((boost.detail.shared_count*)((byte*)self + 4), (boost.detail.shared_count*)((byte*)source + 4));
		return self;
	}

	[SpecialName]
	internal unsafe static gy* CopyGy(gy* self, gy* ycpIn)
	{
		ckn((boost.af*)self, (boost.af*)ycpIn);
		return self;
	}

	/// <summary>
	/// Same rule as ReleaseHvCount: clo is called on the word at offset 4 only when it is non-zero.
	/// </summary>
	internal unsafe static void ReleaseHeCount(boost.he* self)
	{
		uint counter = (uint)(*(int*)((byte*)self + 4));
		bool hasCounter = counter != 0U;
		if (hasCounter)
		{
			clo((ulong)counter);
		}
	}

	internal unsafe static void ReleaseCjCount(boost.cj* self)
	{
		uint counter = (uint)(*(int*)((byte*)self + 4));
		bool hasCounter = counter != 0U;
		if (hasCounter)
		{
			clo((ulong)counter);
		}
	}

	/// <summary>
	/// The first word is passed to dbl only when it is non-zero. Other ReleaseXx methods here
	/// follow this rule with their own helper.
	/// </summary>
	internal unsafe static void ReleaseIq(boost.iq* self)
	{
		uint pointer = (uint)(*(int*)self);
		bool hasPointer = pointer != 0U;
		if (hasPointer)
		{
			dbl((ulong)pointer);
		}
	}

	/// <summary>
	/// Copies it by treating both sides as iv and reusing AssignIv.
	/// </summary>
	[SpecialName]
	internal unsafe static it* CopyIt(it* self, it* ycpIn)
	{
		AssignIv((boost.iv*)self, (boost.iv*)ycpIn);
		return self;
	}

	/// <summary>
	/// Self is cleared to three zero words before AssignIu. The dby call at the start of AssignIu
	/// then runs on zeros rather than uninitialised memory.
	/// </summary>
	[SpecialName]
	internal unsafe static iu* CopyIu(iu* self, iu* ycpIn)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		AssignIu(self, ycpIn);
		return self;
	}

	internal unsafe static void DestroyIu(iu* self)
	{
		dby(self);
	}

	/// <summary>
	/// Copies the first word from rhs, and passes it to dcd only when it is non-zero. Self's
	/// previous word is overwritten without any release call.
	/// </summary>
	[SpecialName]
	internal unsafe static boost.iv* AssignIv(boost.iv* self, boost.iv* rhs)
	{
		int pointer = *(int*)rhs;
		*(int*)self = pointer;
		bool hasPointer = pointer != 0;
		if (hasPointer)
		{
			dcd(pointer);
		}
		return self;
	}

	/// <summary>
	/// The first word is handed to dce only when it is non-zero.
	/// </summary>
	internal unsafe static void ReleaseIv(boost.iv* self)
	{
		uint pointer = (uint)(*(int*)self);
		bool hasPointer = pointer != 0U;
		if (hasPointer)
		{
			dce((ulong)pointer);
		}
	}

	/// <summary>
	/// Clears the three words of self, then lets dcf fill them from the network object.
	/// </summary>
	internal unsafe static iu* CreateIuFromNetwork(iu* self, PELRAREX.YahooBuddyNetwork* ycpIn)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		dcf(self, ycpIn);
		return self;
	}

	/// <summary>
	/// Calls dby on self's current three words before they are overwritten, copies all three words
	/// from ycpIn, then calls dch on the new contents. Swapping the order would run dby on the
	/// copied values instead of the old ones.
	/// </summary>
	internal unsafe static void AssignIu(iu* self, iu* ycpIn)
	{
		dby(self);
		*(int*)self = *(int*)ycpIn;
		*(int*)((byte*)self + 4) = *(int*)((byte*)ycpIn + 4);
		*(int*)((byte*)self + 8) = *(int*)((byte*)ycpIn + 8);
		dch(self);
	}

	/// <summary>
	/// Exchanges all three words of self and weakPtr. When checkValid is non-zero, it first
	/// requires dcg(self) to be non-null.
	/// </summary>
	internal unsafe static void SwapWeakNetwork(iu* self, iu* weakPtr, int checkValid)
	{
		// The check runs before any word moves, so a thrown exception leaves both structures
		// unchanged.
		bool invalid = checkValid != 0 && dcg(self) == null;
		if (invalid)
		{
			throwBadWeakPtrException();
		}
		int network = *(int*)self;
		*(int*)self = *(int*)weakPtr;
		*(int*)weakPtr = network;
		int ycpObject = *(int*)((byte*)self + 4);
		*(int*)((byte*)self + 4) = *(int*)((byte*)weakPtr + 4);
		*(int*)((byte*)weakPtr + 4) = ycpObject;
		int lifeline = *(int*)((byte*)self + 8);
		*(int*)((byte*)self + 8) = *(int*)((byte*)weakPtr + 8);
		*(int*)((byte*)weakPtr + 8) = lifeline;
	}

	/// <summary>
	/// The config object is found through the GCHandle word 8 bytes into self. Each getter below
	/// reads the same handle and forwards one call.
	/// </summary>
	internal unsafe static int GetImageExpirationTime(BralaNex.IYahooConfigIB* self)
	{
		return GetConfig((fe*)((byte*)self + 8)).getImageExpirationTime();
	}

	/// <summary>
	/// The int result is cast straight to YCPLogLevel with no range check, so a value outside the
	/// enum's members passes through as is.
	/// </summary>
	internal unsafe static YCPLogLevel GetYmsgLogLevel(BralaNex.IYahooConfigIB* self)
	{
		return (YCPLogLevel)GetConfig((fe*)((byte*)self + 8)).getYMSGLogLevel();
	}

	internal unsafe static YCPLogLevel GetPelrarexLogLevel(BralaNex.IYahooConfigIB* self)
	{
		return (YCPLogLevel)GetConfig((fe*)((byte*)self + 8)).getPELRAREXLogLevel();
	}

	internal unsafe static YCPLogLevel GetYcpRootLogLevel(BralaNex.IYahooConfigIB* self)
	{
		return (YCPLogLevel)GetConfig((fe*)((byte*)self + 8)).getYCPRootLogLevel();
	}

	/// <summary>
	/// The cast keeps only the low 16 bits of whatever the config returns.
	/// </summary>
	internal unsafe static ushort GetHttpProxyPort(BralaNex.IYahooConfigIB* self)
	{
		return (ushort)GetConfig((fe*)((byte*)self + 8)).getHTTPProxyPort();
	}

	internal unsafe static ushort GetVendorId(BralaNex.IYahooConfigIB* self)
	{
		return (ushort)GetConfig((fe*)((byte*)self + 8)).getVendorId();
	}

	/// <summary>
	/// The object 12 bytes into self is first passed to dde and then, as a YCPObject, to hiw. The
	/// order is fixed here.
	/// </summary>
	internal unsafe static void DestroyConfigBridge(BralaNex.IYahooConfigIB* self)
	{
		BralaNex.IYahooConfigIB* baseObject = (BralaNex.IYahooConfigIB*)((byte*)self + 12);
		dde(baseObject);
		hiw((YCPObject*)baseObject);
	}

	/// <summary>
	/// Allocates a GCHandle whose target is null and stores it in the first word.
	/// AssignConfigHandle can later point it at a config without allocating again.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static fe* InitConfigHandle(fe* handle)
	{
		IntPtr gcHandle = (IntPtr)GCHandle.Alloc(null);
		*(int*)handle = (int)gcHandle.ToPointer();
		return handle;
	}

	internal unsafe static fe* InitConfigHandle(fe* handle, BralaNex.IYahooConfig t)
	{
		IntPtr gcHandle = (IntPtr)GCHandle.Alloc(t);
		*(int*)handle = (int)gcHandle.ToPointer();
		return handle;
	}

	/// <summary>
	/// Allocates a second, independent GCHandle to r's target. Source and copy must each be freed
	/// on their own.
	/// </summary>
	[SpecialName]
	internal unsafe static fe* InitConfigHandle(fe* handle, fe* r)
	{
		IntPtr source = new IntPtr(*(int*)r);
		GCHandle sourceHandle = (GCHandle)source;
		IntPtr copy = (IntPtr)GCHandle.Alloc(sourceHandle.Target);
		*(int*)handle = (int)copy.ToPointer();
		return handle;
	}

	/// <summary>
	/// Frees the GCHandle and zeroes the word. Converting a zero word back to a GCHandle throws
	/// InvalidOperationException in .NET, so a second free fails rather than passing silently.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void FreeConfigHandle(fe* handle)
	{
		IntPtr pointer = new IntPtr(*(int*)handle);
		GCHandle gchandle = (GCHandle)pointer;
		gchandle.Free();
		*(int*)handle = 0;
	}

	/// <summary>
	/// Retargets the existing GCHandle in handle to r's config instead of allocating a new one.
	/// Both handles stay distinct and are each freed separately.
	/// </summary>
	internal unsafe static fe* AssignConfigHandle(fe* handle, fe* r)
	{
		BralaNex.IYahooConfig yahooConfig = ReadConfig(r);
		IntPtr pointer = new IntPtr(*(int*)handle);
		GCHandle gchandle = (GCHandle)pointer;
		gchandle.Target = yahooConfig;
		return handle;
	}

	/// <summary>
	/// Returns the handle's target cast to IYahooConfig. A null target gives null, and a target of
	/// another type throws InvalidCastException.
	/// </summary>
	internal unsafe static BralaNex.IYahooConfig GetConfig(fe* handle)
	{
		IntPtr pointer = new IntPtr(*(int*)handle);
		GCHandle gchandle = (GCHandle)pointer;
		return (BralaNex.IYahooConfig)gchandle.Target;
	}

	/// <summary>
	/// Reads exactly as GetConfig does. AssignConfigHandle uses it to fetch the source config.
	/// </summary>
	internal unsafe static BralaNex.IYahooConfig ReadConfig(fe* handle)
	{
		IntPtr pointer = new IntPtr(*(int*)handle);
		GCHandle gchandle = (GCHandle)pointer;
		return (BralaNex.IYahooConfig)gchandle.Target;
	}

	/// <summary>
	/// The first word is passed to ddq only when it is non-zero.
	/// </summary>
	internal unsafe static void ReleaseIx(boost.ix* self)
	{
		uint pointer = (uint)(*(int*)self);
		bool hasPointer = pointer != 0U;
		if (hasPointer)
		{
			ddq((ulong)pointer);
		}
	}

	/// <summary>
	/// The iz layout keeps one word at offset 0 and a jb at offset 4. Only the jb part owns a
	/// GCHandle, and destroying iz frees that handle.
	/// </summary>
	internal unsafe static void DestroyBindIz(boost.BindImpl.iz* self)
	{
		DestroyBindJb((boost.BindImpl.jb*)((byte*)self + 4));
	}

	/// <summary>
	/// jb and jc both hold the phone user GCHandle in their first word, so both destroy paths end
	/// in FreePhoneUserHandle.
	/// </summary>
	internal unsafe static void DestroyBindJb(boost.BindImpl.jb* self)
	{
		FreePhoneUserHandle((iy*)self);
	}

	internal unsafe static void DestroyBindJc(boost.BindImpl.jc* self)
	{
		FreePhoneUserHandle((iy*)self);
	}

	/// <summary>
	/// Stores a new GCHandle to t in the handle's first word.
	/// </summary>
	internal unsafe static iy* InitPhoneUserHandle(iy* handle, BralaNex.PhoneUser t)
	{
		IntPtr gcHandle = (IntPtr)GCHandle.Alloc(t);
		*(int*)handle = (int)gcHandle.ToPointer();
		return handle;
	}

	/// <summary>
	/// Allocates a fresh GCHandle to r's target, so freeing one of the two handles does not affect
	/// the other.
	/// </summary>
	[SpecialName]
	internal unsafe static iy* InitPhoneUserHandle(iy* handle, iy* r)
	{
		IntPtr source = new IntPtr(*(int*)r);
		GCHandle sourceHandle = (GCHandle)source;
		IntPtr copy = (IntPtr)GCHandle.Alloc(sourceHandle.Target);
		*(int*)handle = (int)copy.ToPointer();
		return handle;
	}

	/// <summary>
	/// Frees the handle and zeroes the word, like FreeConfigHandle.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void FreePhoneUserHandle(iy* handle)
	{
		IntPtr pointer = new IntPtr(*(int*)handle);
		GCHandle gchandle = (GCHandle)pointer;
		gchandle.Free();
		*(int*)handle = 0;
	}

	/// <summary>
	/// Returns the target cast to PhoneUser. GetPhoneUser and ReadPhoneUser read it the same way.
	/// </summary>
	internal unsafe static BralaNex.PhoneUser GetPhoneUser(iy* handle)
	{
		IntPtr pointer = new IntPtr(*(int*)handle);
		GCHandle gchandle = (GCHandle)pointer;
		return (BralaNex.PhoneUser)gchandle.Target;
	}

	internal unsafe static BralaNex.PhoneUser ReadPhoneUser(iy* handle)
	{
		IntPtr pointer = new IntPtr(*(int*)handle);
		GCHandle gchandle = (GCHandle)pointer;
		return (BralaNex.PhoneUser)gchandle.Target;
	}

	/// <summary>
	/// Forwards to dec.
	/// </summary>
	internal unsafe static void DestroyAz(boost.az* self)
	{
		dec(self);
	}

	/// <summary>
	/// Copies the first word as is, then gives the jb at offset 4 its own new GCHandle through
	/// CopyBindJb → InitBindJc → InitPhoneUserHandle.
	/// </summary>
	[SpecialName]
	internal unsafe static boost.BindImpl.iz* CopyBindIz(boost.BindImpl.iz* self, boost.BindImpl.iz* source)
	{
		*(int*)self = *(int*)source;
		CopyBindJb((boost.BindImpl.jb*)((byte*)self + 4), (boost.BindImpl.jb*)((byte*)source + 4));
		return self;
	}

	[SpecialName]
	internal unsafe static boost.BindImpl.jc* InitBindJc(boost.BindImpl.jc* self, boost.BindImpl.jc* source)
	{
		InitPhoneUserHandle((iy*)self, (iy*)source);
		return self;
	}

	[SpecialName]
	internal unsafe static boost.BindImpl.jb* CopyBindJb(boost.BindImpl.jb* self, boost.BindImpl.jb* source)
	{
		InitBindJc((boost.BindImpl.jc*)self, (boost.BindImpl.jc*)source);
		return self;
	}

	/// <summary>
	/// Wraps an existing phone user handle t by allocating a new GCHandle to the same target.
	/// </summary>
	internal unsafe static boost.BindImpl.jc* InitBindJc(boost.BindImpl.jc* self, iy* t)
	{
		InitPhoneUserHandle((iy*)self, t);
		return self;
	}

	/// <summary>
	/// Same allocate-then-construct pattern as AnyFromGz, with del building the ax content from an
	/// az value.
	/// </summary>
	internal unsafe static boost.AnyHolder* AnyFromAz(boost.AnyHolder* holder, boost.az* value)
	{
		boost.AnyHolder.ax* storage = (boost.AnyHolder.ax*)@new(16U);
		bool constructed = false;
		boost.AnyHolder.ax* content;
		try
		{
			if (storage != null)
			{
				content = del(storage, value);
				constructed = true;
			}
			else
			{
				content = null;
				constructed = true;
			}
		}
		finally
		{
			if (!constructed)
			{
				delete((void*)storage);
			}
		}
		*(int*)holder = (int)content;
		return holder;
	}

	/// <summary>
	/// Copies the az value held 4 bytes into source into a new 16-byte ax block through del.
	/// </summary>
	internal unsafe static boost.AnyHolder.placeholder* CloneAnyHolderAx(boost.AnyHolder.ax* source)
	{
		boost.AnyHolder.ax* storage = (boost.AnyHolder.ax*)@new(16U);
		bool constructed = false;
		boost.AnyHolder.ax* content;
		try
		{
			if (storage != null)
			{
				content = del(storage, (boost.az*)((byte*)source + 4));
				constructed = true;
			}
			else
			{
				content = null;
				constructed = true;
			}
		}
		finally
		{
			if (!constructed)
			{
				delete((void*)storage);
			}
		}
		return (boost.AnyHolder.placeholder*)content;
	}

	/// <summary>
	/// Copy-constructs an iz at _Ptr. A null _Ptr does nothing, and if CopyBindIz throws, the
	/// cleanup reaches the empty two-argument delete.
	/// </summary>
	internal unsafe static void ConstructBindIz(boost.BindImpl.iz* _Ptr, boost.BindImpl.iz* _Val)
	{
		boost.BindImpl.iz* target;
		void* place = target = _Ptr;
		bool constructed = false;
		try
		{
			if (_Ptr == null)
			{
				constructed = true;
			}
			else
			{
				CopyBindIz(_Ptr, _Val);
				constructed = true;
			}
		}
		finally
		{
			if (!constructed)
			{
				delete((void*)target, place);
			}
		}
	}

	/// <summary>
	/// Forwards to ckr.
	/// </summary>
	internal unsafe static void DestroyAl(al* self)
	{
		ckr(self);
	}

	/// <summary>
	/// Registers dfc through _atexit_m so that it runs at process exit.
	/// </summary>
	internal unsafe static void RegisterExitHandler()
	{
		_atexit_m((delegate*<void>)(&dfc));
	}

	/// <summary>
	/// Stores the result of dfi(self) at offset 4 and zero at offset 8.
	/// </summary>
	internal unsafe static std.hz* InitHz(std.hz* self)
	{
		*(int*)((byte*)self + 4) = dfi(self);
		*(int*)((byte*)self + 8) = 0;
		return self;
	}

	internal unsafe static void DestroyHz(std.hz* self)
	{
		TidyHz(self);
	}

	/// <summary>
	/// dfh runs before the block at offset 4 is freed, so it still sees valid memory. The word is
	/// then zeroed.
	/// </summary>
	internal unsafe static void TidyHz(std.hz* self)
	{
		dfh(self);
		delete((void*)(*(int*)((byte*)self + 4)));
		*(int*)((byte*)self + 4) = 0;
	}

	/// <summary>
	/// Frees only the node. The list and count arguments are not used.
	/// </summary>
	internal unsafe static void FreeListNode(std.ib* list, std.ia._Node* _Ptr, uint count)
	{
		delete((void*)_Ptr);
	}

	/// <summary>
	/// Forwards the copy to cko with both sides viewed as boost.ag. CopyAq and CopyAr below do the
	/// same through ckp and ckq.
	/// </summary>
	[SpecialName]
	internal unsafe static fj* CopyFj(fj* self, fj* ycpIn)
	{
		cko((boost.ag*)self, (boost.ag*)ycpIn);
		return self;
	}

	[SpecialName]
	internal unsafe static aq* CopyAq(aq* self, aq* ycpIn)
	{
		ckp((boost.ah*)self, (boost.ah*)ycpIn);
		return self;
	}

	[SpecialName]
	internal unsafe static ar* CopyAr(ar* self, ar* ycpIn)
	{
		ckq((boost.ai*)self, (boost.ai*)ycpIn);
		return self;
	}

	/// <summary>
	/// The boost.signals.connection stored 8 bytes into the node is handed to hfq.
	/// </summary>
	internal unsafe static void DisconnectListNode(std.ia._Node* node)
	{
		hfq((boost.signals.connection*)((byte*)node + 8));
	}

	/// <summary>
	/// The first word goes to dfv only when it is non-zero. ReleaseAi and ReleaseJq follow the same
	/// rule with dfw and dfz.
	/// </summary>
	internal unsafe static void ReleaseAh(boost.ah* self)
	{
		uint pointer = (uint)(*(int*)self);
		bool hasPointer = pointer != 0U;
		if (hasPointer)
		{
			dfv((ulong)pointer);
		}
	}

	internal unsafe static void ReleaseAi(boost.ai* self)
	{
		uint pointer = (uint)(*(int*)self);
		bool hasPointer = pointer != 0U;
		if (hasPointer)
		{
			dfw((ulong)pointer);
		}
	}

	internal unsafe static void ReleaseJq(boost.jq* self)
	{
		uint pointer = (uint)(*(int*)self);
		bool hasPointer = pointer != 0U;
		if (hasPointer)
		{
			dfz((ulong)pointer);
		}
	}

	/// <summary>
	/// Like DestroyBindIz: the jv at offset 4 owns the buddy group GCHandle, and destroying ju
	/// frees it.
	/// </summary>
	internal unsafe static void DestroyBindJu(boost.BindImpl.ju* self)
	{
		DestroyBindJv((boost.BindImpl.jv*)((byte*)self + 4));
	}

	internal unsafe static void DestroyBindJv(boost.BindImpl.jv* self)
	{
		FreeBuddyGroupHandle((jt*)self);
	}

	internal unsafe static void DestroyBindJw(boost.BindImpl.jw* self)
	{
		FreeBuddyGroupHandle((jt*)self);
	}

	/// <summary>
	/// Stores a new GCHandle to the buddy group in the first word.
	/// </summary>
	internal unsafe static jt* InitBuddyGroupHandle(jt* handle, BralaNex.YahooBuddyGroup t)
	{
		IntPtr gcHandle = (IntPtr)GCHandle.Alloc(t);
		*(int*)handle = (int)gcHandle.ToPointer();
		return handle;
	}

	/// <summary>
	/// Makes an independent GCHandle to r's target, so source and copy are freed separately.
	/// </summary>
	[SpecialName]
	internal unsafe static jt* InitBuddyGroupHandle(jt* handle, jt* r)
	{
		IntPtr source = new IntPtr(*(int*)r);
		GCHandle sourceHandle = (GCHandle)source;
		IntPtr copy = (IntPtr)GCHandle.Alloc(sourceHandle.Target);
		*(int*)handle = (int)copy.ToPointer();
		return handle;
	}

	/// <summary>
	/// Frees the handle and zeroes the word.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void FreeBuddyGroupHandle(jt* handle)
	{
		IntPtr pointer = new IntPtr(*(int*)handle);
		GCHandle gchandle = (GCHandle)pointer;
		gchandle.Free();
		*(int*)handle = 0;
	}

	/// <summary>
	/// Returns the target cast to YahooBuddyGroup. Get and Read behave the same way.
	/// </summary>
	internal unsafe static BralaNex.YahooBuddyGroup GetBuddyGroup(jt* handle)
	{
		IntPtr pointer = new IntPtr(*(int*)handle);
		GCHandle gchandle = (GCHandle)pointer;
		return (BralaNex.YahooBuddyGroup)gchandle.Target;
	}

	internal unsafe static BralaNex.YahooBuddyGroup ReadBuddyGroup(jt* handle)
	{
		IntPtr pointer = new IntPtr(*(int*)handle);
		GCHandle gchandle = (GCHandle)pointer;
		return (BralaNex.YahooBuddyGroup)gchandle.Target;
	}

	/// <summary>
	/// Copies the first word, then builds a fresh buddy group handle for the jv at offset 4 through
	/// CopyBindJv → InitBindJw.
	/// </summary>
	[SpecialName]
	internal unsafe static boost.BindImpl.ju* CopyBindJu(boost.BindImpl.ju* self, boost.BindImpl.ju* source)
	{
		*(int*)self = *(int*)source;
		CopyBindJv((boost.BindImpl.jv*)((byte*)self + 4), (boost.BindImpl.jv*)((byte*)source + 4));
		return self;
	}

	[SpecialName]
	internal unsafe static boost.BindImpl.jw* InitBindJw(boost.BindImpl.jw* self, boost.BindImpl.jw* source)
	{
		InitBuddyGroupHandle((jt*)self, (jt*)source);
		return self;
	}

	[SpecialName]
	internal unsafe static boost.BindImpl.jv* CopyBindJv(boost.BindImpl.jv* self, boost.BindImpl.jv* source)
	{
		InitBindJw((boost.BindImpl.jw*)self, (boost.BindImpl.jw*)source);
		return self;
	}

	internal unsafe static boost.BindImpl.jw* InitBindJw(boost.BindImpl.jw* self, jt* t)
	{
		InitBuddyGroupHandle((jt*)self, t);
		return self;
	}

	/// <summary>
	/// Copy-constructs a ju at _Ptr. A null _Ptr is skipped, and the failure cleanup reaches the
	/// empty two-argument delete.
	/// </summary>
	internal unsafe static void ConstructBindJu(boost.BindImpl.ju* _Ptr, boost.BindImpl.ju* _Val)
	{
		boost.BindImpl.ju* target;
		void* place = target = _Ptr;
		bool constructed = false;
		try
		{
			if (_Ptr == null)
			{
				constructed = true;
			}
			else
			{
				CopyBindJu(_Ptr, _Val);
				constructed = true;
			}
		}
		finally
		{
			if (!constructed)
			{
				delete((void*)target, place);
			}
		}
	}

	/// <summary>
	/// The outer bind slots keep a word at offset 0 and an inner slot at offset 4. Destroying the
	/// outer one destroys the inner one, which frees a buddy network GCHandle.
	/// </summary>
	internal unsafe static void DestroyBindSlotJz(boost.BindImpl.BindSlotJz* self)
	{
		DestroyBindSlotKb((boost.BindImpl.BindSlotKb*)((byte*)self + 4));
	}

	/// <summary>
	/// Kb, Kc, Kf, Kk, Kn, Ks and Lf hold the buddy network handle in their first word, and each
	/// frees it directly.
	/// </summary>
	internal unsafe static void DestroyBindSlotKb(boost.BindImpl.BindSlotKb* self)
	{
		FreeBuddyNetworkHandle((BindTarget*)self);
	}

	internal unsafe static void DestroyBindSlotKc(boost.BindImpl.BindSlotKc* self)
	{
		FreeBuddyNetworkHandle((BindTarget*)self);
	}

	/// <summary>
	/// Kd, Kg and Kv all wrap an inner Kf at offset 4.
	/// </summary>
	internal unsafe static void DestroyBindSlotKd(boost.BindImpl.BindSlotKd* self)
	{
		DestroyBindSlotKf((boost.BindImpl.BindSlotKf*)((byte*)self + 4));
	}

	internal unsafe static void DestroyBindSlotKf(boost.BindImpl.BindSlotKf* self)
	{
		FreeBuddyNetworkHandle((BindTarget*)self);
	}

	internal unsafe static void DestroyBindSlotKg(boost.BindImpl.BindSlotKg* self)
	{
		DestroyBindSlotKf((boost.BindImpl.BindSlotKf*)((byte*)self + 4));
	}

	internal unsafe static void DestroyBindSlotKi(boost.BindImpl.BindSlotKi* self)
	{
		DestroyBindSlotKk((boost.BindImpl.BindSlotKk*)((byte*)self + 4));
	}

	internal unsafe static void DestroyBindSlotKk(boost.BindImpl.BindSlotKk* self)
	{
		FreeBuddyNetworkHandle((BindTarget*)self);
	}

	/// <summary>
	/// Kl, Ko, Kt, Kz and Lg wrap an inner Kn at offset 4. Ki, Kx, Lb and Li wrap a Kk, Kq wraps a
	/// Ks, and Ld wraps an Lf.
	/// </summary>
	internal unsafe static void DestroyBindSlotKl(boost.BindImpl.BindSlotKl* self)
	{
		DestroyBindSlotKn((boost.BindImpl.BindSlotKn*)((byte*)self + 4));
	}

	internal unsafe static void DestroyBindSlotKn(boost.BindImpl.BindSlotKn* self)
	{
		FreeBuddyNetworkHandle((BindTarget*)self);
	}

	internal unsafe static void DestroyBindSlotKo(boost.BindImpl.BindSlotKo* self)
	{
		DestroyBindSlotKn((boost.BindImpl.BindSlotKn*)((byte*)self + 4));
	}

	internal unsafe static void DestroyBindSlotKq(boost.BindImpl.BindSlotKq* self)
	{
		DestroyBindSlotKs((boost.BindImpl.BindSlotKs*)((byte*)self + 4));
	}

	internal unsafe static void DestroyBindSlotKs(boost.BindImpl.BindSlotKs* self)
	{
		FreeBuddyNetworkHandle((BindTarget*)self);
	}

	internal unsafe static void DestroyBindSlotKt(boost.BindImpl.BindSlotKt* self)
	{
		DestroyBindSlotKn((boost.BindImpl.BindSlotKn*)((byte*)self + 4));
	}

	internal unsafe static void DestroyBindSlotKv(boost.BindImpl.BindSlotKv* self)
	{
		DestroyBindSlotKf((boost.BindImpl.BindSlotKf*)((byte*)self + 4));
	}

	internal unsafe static void DestroyBindSlotKx(boost.BindImpl.BindSlotKx* self)
	{
		DestroyBindSlotKk((boost.BindImpl.BindSlotKk*)((byte*)self + 4));
	}

	internal unsafe static void DestroyBindSlotKz(boost.BindImpl.BindSlotKz* self)
	{
		DestroyBindSlotKn((boost.BindImpl.BindSlotKn*)((byte*)self + 4));
	}

	internal unsafe static void DestroyBindSlotLb(boost.BindImpl.BindSlotLb* self)
	{
		DestroyBindSlotKk((boost.BindImpl.BindSlotKk*)((byte*)self + 4));
	}

	internal unsafe static void DestroyBindSlotLd(boost.BindImpl.BindSlotLd* self)
	{
		DestroyBindSlotLf((boost.BindImpl.BindSlotLf*)((byte*)self + 4));
	}

	internal unsafe static void DestroyBindSlotLf(boost.BindImpl.BindSlotLf* self)
	{
		FreeBuddyNetworkHandle((BindTarget*)self);
	}

	internal unsafe static void DestroyBindSlotLg(boost.BindImpl.BindSlotLg* self)
	{
		DestroyBindSlotKn((boost.BindImpl.BindSlotKn*)((byte*)self + 4));
	}

	internal unsafe static void DestroyBindSlotLi(boost.BindImpl.BindSlotLi* self)
	{
		DestroyBindSlotKk((boost.BindImpl.BindSlotKk*)((byte*)self + 4));
	}

	/// <summary>
	/// Stores a new GCHandle to the buddy network in the first word.
	/// </summary>
	internal unsafe static BindTarget* InitBuddyNetworkHandle(BindTarget* handle, BralaNex.YahooBuddyNetwork t)
	{
		IntPtr gcHandle = (IntPtr)GCHandle.Alloc(t);
		*(int*)handle = (int)gcHandle.ToPointer();
		return handle;
	}

	/// <summary>
	/// Allocates a second GCHandle to r's target. Each one must be freed on its own.
	/// </summary>
	[SpecialName]
	internal unsafe static BindTarget* InitBuddyNetworkHandle(BindTarget* handle, BindTarget* r)
	{
		IntPtr source = new IntPtr(*(int*)r);
		GCHandle sourceHandle = (GCHandle)source;
		IntPtr copy = (IntPtr)GCHandle.Alloc(sourceHandle.Target);
		*(int*)handle = (int)copy.ToPointer();
		return handle;
	}

	/// <summary>
	/// Frees the GCHandle and zeroes the word. Every DestroyBindSlot* path ends here.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void FreeBuddyNetworkHandle(BindTarget* handle)
	{
		IntPtr pointer = new IntPtr(*(int*)handle);
		GCHandle gchandle = (GCHandle)pointer;
		gchandle.Free();
		*(int*)handle = 0;
	}

	/// <summary>
	/// Returns the target cast to YahooBuddyNetwork. Get and Read behave the same way.
	/// </summary>
	internal unsafe static BralaNex.YahooBuddyNetwork GetBuddyNetwork(BindTarget* handle)
	{
		IntPtr pointer = new IntPtr(*(int*)handle);
		GCHandle gchandle = (GCHandle)pointer;
		return (BralaNex.YahooBuddyNetwork)gchandle.Target;
	}

	internal unsafe static BralaNex.YahooBuddyNetwork ReadBuddyNetwork(BindTarget* handle)
	{
		IntPtr pointer = new IntPtr(*(int*)handle);
		GCHandle gchandle = (GCHandle)pointer;
		return (BralaNex.YahooBuddyNetwork)gchandle.Target;
	}

	/// <summary>
	/// Each DestroyValueL* method forwards its value to its own helper, running from diz for Lk
	/// through djn for Ly.
	/// </summary>
	internal unsafe static void DestroyValueLk(boost.ValueLk* self)
	{
		diz(self);
	}

	internal unsafe static void DestroyValueLl(boost.ValueLl* self)
	{
		dja(self);
	}

	internal unsafe static void DestroyValueLm(boost.ValueLm* self)
	{
		djb(self);
	}

	internal unsafe static void DestroyValueLn(boost.ValueLn* self)
	{
		djc(self);
	}

	internal unsafe static void DestroyValueLo(boost.ValueLo* self)
	{
		djd(self);
	}

	internal unsafe static void DestroyValueLp(boost.ValueLp* self)
	{
		dje(self);
	}

	internal unsafe static void DestroyValueLq(boost.ValueLq* self)
	{
		djf(self);
	}

	internal unsafe static void DestroyValueLr(boost.ValueLr* self)
	{
		djg(self);
	}

	internal unsafe static void DestroyValueLs(boost.ValueLs* self)
	{
		djh(self);
	}

	internal unsafe static void DestroyValueLt(boost.ValueLt* self)
	{
		dji(self);
	}

	internal unsafe static void DestroyValueLu(boost.ValueLu* self)
	{
		djj(self);
	}

	internal unsafe static void DestroyValueLv(boost.ValueLv* self)
	{
		djk(self);
	}

	internal unsafe static void DestroyValueLw(boost.ValueLw* self)
	{
		djl(self);
	}

	internal unsafe static void DestroyValueLx(boost.ValueLx* self)
	{
		djm(self);
	}

	internal unsafe static void DestroyValueLy(boost.ValueLy* self)
	{
		djn(self);
	}

	/// <summary>
	/// Copies by viewing both sides as HandleRefGv and calling CopyGvHandle.
	/// </summary>
	[SpecialName]
	internal unsafe static dm* CopyDm(dm* self, dm* ycpIn)
	{
		CopyGvHandle((boost.HandleRefGv*)self, (boost.HandleRefGv*)ycpIn);
		return self;
	}

	/// <summary>
	/// Copies the first word as is, then copies the inner slot at offset 4 through the matching
	/// Copy*State helper. Each CopyBindSlot* below follows this two-step pattern.
	/// </summary>
	[SpecialName]
	internal unsafe static boost.BindImpl.BindSlotJz* CopyBindSlotJz(boost.BindImpl.BindSlotJz* self, boost.BindImpl.BindSlotJz* source)
	{
		*(int*)self = *(int*)source;
		CopyKbState((boost.BindImpl.BindSlotKb*)((byte*)self + 4), (boost.BindImpl.BindSlotKb*)((byte*)source + 4));
		return self;
	}

	/// <summary>
	/// Kd, Kg and Kv copy an inner Kf. Ki and Kx copy a Kk, Kq copies a Ks, and Kl, Ko, Kt and Kz
	/// copy a Kn.
	/// </summary>
	[SpecialName]
	internal unsafe static boost.BindImpl.BindSlotKd* CopyBindSlotKd(boost.BindImpl.BindSlotKd* self, boost.BindImpl.BindSlotKd* source)
	{
		*(int*)self = *(int*)source;
		CopyKfState((boost.BindImpl.BindSlotKf*)((byte*)self + 4), (boost.BindImpl.BindSlotKf*)((byte*)source + 4));
		return self;
	}

	[SpecialName]
	internal unsafe static boost.BindImpl.BindSlotKg* CopyBindSlotKg(boost.BindImpl.BindSlotKg* self, boost.BindImpl.BindSlotKg* source)
	{
		*(int*)self = *(int*)source;
		CopyKfState((boost.BindImpl.BindSlotKf*)((byte*)self + 4), (boost.BindImpl.BindSlotKf*)((byte*)source + 4));
		return self;
	}

	[SpecialName]
	internal unsafe static boost.BindImpl.BindSlotKi* CopyBindSlotKi(boost.BindImpl.BindSlotKi* self, boost.BindImpl.BindSlotKi* source)
	{
		*(int*)self = *(int*)source;
		CopyKkState((boost.BindImpl.BindSlotKk*)((byte*)self + 4), (boost.BindImpl.BindSlotKk*)((byte*)source + 4));
		return self;
	}

	[SpecialName]
	internal unsafe static boost.BindImpl.BindSlotKl* CopyBindSlotKl(boost.BindImpl.BindSlotKl* self, boost.BindImpl.BindSlotKl* source)
	{
		*(int*)self = *(int*)source;
		CopyKnState((boost.BindImpl.BindSlotKn*)((byte*)self + 4), (boost.BindImpl.BindSlotKn*)((byte*)source + 4));
		return self;
	}

	[SpecialName]
	internal unsafe static boost.BindImpl.BindSlotKo* CopyBindSlotKo(boost.BindImpl.BindSlotKo* self, boost.BindImpl.BindSlotKo* source)
	{
		*(int*)self = *(int*)source;
		CopyKnState((boost.BindImpl.BindSlotKn*)((byte*)self + 4), (boost.BindImpl.BindSlotKn*)((byte*)source + 4));
		return self;
	}

	[SpecialName]
	internal unsafe static boost.BindImpl.BindSlotKq* CopyBindSlotKq(boost.BindImpl.BindSlotKq* self, boost.BindImpl.BindSlotKq* source)
	{
		*(int*)self = *(int*)source;
		CopyKsState((boost.BindImpl.BindSlotKs*)((byte*)self + 4), (boost.BindImpl.BindSlotKs*)((byte*)source + 4));
		return self;
	}

	[SpecialName]
	internal unsafe static boost.BindImpl.BindSlotKt* CopyBindSlotKt(boost.BindImpl.BindSlotKt* self, boost.BindImpl.BindSlotKt* source)
	{
		*(int*)self = *(int*)source;
		CopyKnState((boost.BindImpl.BindSlotKn*)((byte*)self + 4), (boost.BindImpl.BindSlotKn*)((byte*)source + 4));
		return self;
	}

	[SpecialName]
	internal unsafe static boost.BindImpl.BindSlotKv* CopyBindSlotKv(boost.BindImpl.BindSlotKv* self, boost.BindImpl.BindSlotKv* source)
	{
		*(int*)self = *(int*)source;
		CopyKfState((boost.BindImpl.BindSlotKf*)((byte*)self + 4), (boost.BindImpl.BindSlotKf*)((byte*)source + 4));
		return self;
	}

	[SpecialName]
	internal unsafe static boost.BindImpl.BindSlotKx* CopyBindSlotKx(boost.BindImpl.BindSlotKx* self, boost.BindImpl.BindSlotKx* source)
	{
		*(int*)self = *(int*)source;
		CopyKkState((boost.BindImpl.BindSlotKk*)((byte*)self + 4), (boost.BindImpl.BindSlotKk*)((byte*)source + 4));
		return self;
	}

	[SpecialName]
	internal unsafe static boost.BindImpl.BindSlotKz* CopyBindSlotKz(boost.BindImpl.BindSlotKz* self, boost.BindImpl.BindSlotKz* source)
	{
		*(int*)self = *(int*)source;
		CopyKnState((boost.BindImpl.BindSlotKn*)((byte*)self + 4), (boost.BindImpl.BindSlotKn*)((byte*)source + 4));
		return self;
	}
}
