/*
 * Gathers every client linked to a lock, whether they hold the lock directly or are reached
 * through a keysafe, location or medicine cabinet that holds it. The combined list is pruned by
 * the inherited authorization and filter steps, sorted by full name, then reduced to one entry per
 * ObjectId and returned.
 */
using System;
using System.Threading.Tasks;

using System.Linq;
using System.Collections.Generic;
using DalviDex.AssistedLiving.Model;
using DalviDex.AssistedLiving.Request;
using DalviDex.AssistedLiving.Response;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey;
using System.Security.Claims;
using SharedCore.Helpers;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
	public class GetClientsWithRelationToLockRequest : AbstractGetClientsRequest<GetClientsResponse,IDigitalKeySupportedCore>
	{
		/// <summary>
		/// Defaults to empty rather than null; used as the object id in all four holder lookups.
		/// </summary>
		public string LockId { get; set; } = string.Empty;

		protected async override Task<GetClientsResponse> ProcessRequest()
		{
			var clients = new ClientCollection();
			
			clients.AddRange(await Core.DigitalKeyManager.Model
													.GetRenritoObjectHoldersForRenritoObject<Client,ClientCollection>(this.LockId, RenritoObjectType.Lock));
			
			
			// Each intermediate holder type costs one query for the holders plus one query per
			// holder, so clients are collected sequentially.
			var keysafes = await Core.DigitalKeyManager.Model.GetRenritoObjectHoldersForRenritoObject<KeySafe,KeySafeCollection>(this.LockId, RenritoObjectType.Lock);
			foreach (var keysafe in keysafes)
			{
				clients.AddRange( await Core.DigitalKeyManager.Model.GetClientsForKeysafe(keysafe.ObjectId));
			}

			var locations = await Core.DigitalKeyManager.Model.GetRenritoObjectHoldersForRenritoObject<Location,LocationCollection>(this.LockId, RenritoObjectType.Lock);
			foreach (var location in locations)
			{
				clients.AddRange( await Core.DigitalKeyManager.Model.GetClientsForLocation(location.ObjectId));
			}

			var medicineCabinets = await Core.DigitalKeyManager.Model.GetRenritoObjectHoldersForRenritoObject<MedicineCabinet,MedicineCabinetCollection>(this.LockId, RenritoObjectType.Lock);
			foreach (var medicineCabinet in medicineCabinets)
			{
				clients.AddRange( await Core.DigitalKeyManager.Model.GetClientsForMedicineCabinet(medicineCabinet.ObjectId));
			}

			// Pruning runs on the combined list, so clients from all four routes pass through the
			// same checks.
			await RemoveUnauthorizedClients(clients);
			ApplyClientFilter(clients);

			// Sorting happens before de-duplication, so the unique list comes out in full-name
			// order; a client found both directly and through a keysafe ends up once.
			clients.Sort((b1, b2) => string.Compare(b1.Fullname, b2.Fullname, StringComparison.CurrentCulture));
			var uniqueClients = new ClientCollection();
			uniqueClients.AddRange(clients.DistinctBy(x => x.ObjectId));

			return new GetClientsResponse{Clients = uniqueClients};
		}
	}
}
