/*
 * Event data carrying the lock whose battery status changed, as WorkspaceManager relays it from
 * ModelManager.
 */
using System;

using DalviDex.AssistedLiving.DigitalKey.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Workspace
{
	public class LockBatteryStatusChangedEventArgs : EventArgs
	{
		public LockBatteryStatusChangedEventArgs(Lock updatedLock)
		{
			UpdatedLock = updatedLock;
		}

		public Lock UpdatedLock { get; }
	}
}
