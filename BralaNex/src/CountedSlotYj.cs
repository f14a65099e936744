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
public struct CountedSlotYj {

  [SpecialName]
  public static unsafe void CopyFrom(
      CountedSlotYj*     target
    , CountedSlotYj*     source
  )
  {
    // Both pointers go straight to Module1.AssignYj with no null check here.
    Module1.AssignYj(target, source);
  }

  [SpecialName]
  public static unsafe void Destroy(
      CountedSlotYj*     target
  )
  {
    Module1.fgi(target);
  }

}
