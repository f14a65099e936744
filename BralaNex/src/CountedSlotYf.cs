/*
 * A 4-byte sequential native-layout struct whose static copy and destroy hooks each pass raw
 * pointers to a Module1 routine.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[StructLayout(LayoutKind.Sequential, Size = 4)]
[DebugInfoInPDB]
[MiscellaneousBits(64)]
[NativeCppClass]
public struct CountedSlotYf {

  [SpecialName]
  public static unsafe void CopyFrom(
      CountedSlotYf*     target
    , CountedSlotYf*     source
  )
  {
    Module1.AssignYf(target, source);
  }

  [SpecialName]
  public static unsafe void Destroy(
      CountedSlotYf*     target
  )
  {
    // NativeBufferOwner calls this same Module1.ffb on its pointer before deleting it.
    Module1.ffb(target);
  }

}
