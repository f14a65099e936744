/*
 * Carries a session and a photo to event handlers through read-only properties; the internal
 * constructor sets both, and the fields themselves stay internal, so code inside the assembly can
 * still change them.
 */
using System;
using Microsoft.VisualC;
using System.Runtime.CompilerServices;

namespace BralaNex
{
   public class PhotoEventArgs : System.EventArgs
   {
      internal BralaNex.IPhotoSharingSession m_session;
      internal BralaNex.IPhotoSharingPhoto m_photo;
      
      internal PhotoEventArgs(BralaNex.IPhotoSharingSession sessionIn, BralaNex.IPhotoSharingPhoto photoIn)
      {
         m_session = sessionIn;
         m_photo = photoIn;
      }

      public BralaNex.IPhotoSharingSession session
      {
         
         get
         {
            return m_session;
         }
      }

      public BralaNex.IPhotoSharingPhoto photo
      {
         
         get
         {
            return m_photo;
         }
      }
   }

}
