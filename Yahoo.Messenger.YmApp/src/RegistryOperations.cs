/*
 * Applies a list of RegistryOperation entries to the registry one by one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Win32;
using Yahoo.Shared;

namespace Yahoo.Messenger.YmApp
{
	public static class RegistryOperations
	{
		/// <summary>
		/// Runs the operations in order. One that fails is traced and skipped, and the rest still run.
		/// </summary>
		public static void Execute(IEnumerable<RegistryOperation> operations)
		{
			// Read once, so each operation sees the same path: Value "{ApplicationPath}" becomes
			// the full file name of this process's main module.
			string applicationPath = Process.GetCurrentProcess().MainModule.FileName;

			foreach (RegistryOperation operation in operations)
			{
				try
				{
					// CreateSubKey opens the key or creates any missing levels; both handles are
					// disposed after each write.
					using (RegistryKey baseKey = RegistryKey.OpenBaseKey(operation.Hive, RegistryView.Default))
					using (RegistryKey key = baseKey.CreateSubKey(operation.Key))
					{
						key.SetValue(operation.ValueName, operation.Value.Replace("{ApplicationPath}", applicationPath));
					}
				}
				catch (Exception e)
				{
					Trace.WriteLineIf(OSUtils.TraceSwitch.TraceError, string.Format("registry operation {0}\\{1}\\{2} failed: {3}",
						operation.Hive, operation.Key, operation.ValueName, e.Message));
				}
			}
		}
	}
}
