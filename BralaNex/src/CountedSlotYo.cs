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
public struct CountedSlotYo {

  [SpecialName]
  public static unsafe void CopyFrom(
      CountedSlotYo*     target
    , CountedSlotYo*     source
  )
  {
    Module1.AssignYo(target, source);
  }

  [SpecialName]
  public static unsafe void Destroy(
      CountedSlotYo*     target
  )
  {
    // NativeSetOwner calls this same Module1.fhe on its pointer before deleting it.
    Module1.fhe(target);
  }

}
