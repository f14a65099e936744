/*
 * A 4-byte sequential native-layout struct whose static copy and destroy hooks each pass raw
 * pointers to a Module1 routine.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualC;

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
[DebugInfoInPDB]
[MiscellaneousBits(64)]
public struct CountedSlotYe {

  [SpecialName]
  public static unsafe void CopyFrom(
      CountedSlotYe*     target
    , CountedSlotYe*     source
  )
  {
    // Both pointers go straight to Module1.AssignYe with no null check here.
    Module1.AssignYe(target, source);
  }

  [SpecialName]
  public static unsafe void Destroy(
      CountedSlotYe*     target
  )
  {
    Module1.fev(target);
  }

}
