/*
 * A 4-byte sequential native-layout struct whose static copy and destroy hooks each pass raw
 * pointers to a Module1 routine.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
[MiscellaneousBits(64)]
[DebugInfoInPDB]
public struct CountedSlotYk {

  [SpecialName]
  public static unsafe void CopyFrom(
      CountedSlotYk*     target
    , CountedSlotYk*     source
  )
  {
    Module1.AssignYk(target, source);
  }

  [SpecialName]
  public static unsafe void Destroy(
      CountedSlotYk*     target
  )
  {
    // NativeMapOwner calls this same Module1.fgf on its pointer before deleting it.
    Module1.fgf(target);
  }

}
