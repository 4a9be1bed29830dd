/*
 * Pairs a status-update service, reporting its queue size and processing state and taking single
 * items, lists and priority lists, with the interface each queued item implements.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Homeboy.Shared.Services
{
	public interface IItemStatusUpdateService
	{
		bool IsProcessing { get; }
		int QueueSize { get; }
		void AddItem(IUpdatableStatusItem item, bool next);
		void AddList(IEnumerable<IUpdatableStatusItem> items, IList<IUpdatableStatusItem> priorityItems);
		void PrioritizeQueue(IList<IUpdatableStatusItem> priorityItems);
	}

	public interface IUpdatableStatusItem
	{
		string ID { get; }
		Task GetStatusAsync();
	}
}
