/*
 * Declares analytics reporting of page hits, labeled events with values, and exceptions.
 */
namespace Homeboy.Shared.Services
{
	public interface IAnalyticsService
	{
		void SendPageHit(string name);
		void SendEvent(string category, string action, string label, int value);
		void SendException(string description, bool isFatal);
	}
}
