/*
 * Ties a pair of start and stop calls to the object's lifetime: the constructor starts, Dispose
 * stops, and a flag keeps either call from repeating.
 */
using System;
using System.Runtime.InteropServices;

namespace BralaNex
{
	public class BralaNexApp : IDisposable
	{
		private bool m_started;

		public BralaNexApp()
		{
			m_started = false;
			start();
		}

		private void ReleaseManaged()
		{
			stop();
		}

		private void ReleaseUnmanaged()
		{
		}

		protected unsafe void start()
		{
			if (!m_started)
			{
				Module1.hik(0);
				m_started = true;
			}
		}

		protected void stop()
		{
			if (m_started)
			{
				Module1.hij();
				m_started = false;
			}
		}

		/// <summary>
		/// When disposing is false nothing is stopped; in this class only the public Dispose passes
		/// true.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				stop();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
