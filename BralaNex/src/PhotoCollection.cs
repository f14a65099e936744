/*
 * Concrete public photo collection that adds only a parameterless constructor to the behavior
 * inherited from PhotoCollectionBase.
 */
using Microsoft.VisualC;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace BralaNex
{
   [System.Reflection.DefaultMember("Item")]
   public class PhotoCollection : BralaNex.PhotoCollectionBase
   {
      public PhotoCollection()
      {
      }
   }
}
