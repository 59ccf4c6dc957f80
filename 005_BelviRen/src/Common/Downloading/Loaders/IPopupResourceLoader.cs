/*
 * Per-type popup resource contract. It offers a load check, a background load start, cache cleanup
 * over a whole list, a synchronous node factory and a Task-returning download-then-create variant.
 */
using System.Threading.Tasks;
using Pulse.Scene;
using System.Collections.Generic;

namespace BelviRen.Common.Downloading.Loaders
{
	public interface IPopupResourceLoader<TPopupInfo>
	{
		bool IsLoaded(TPopupInfo popupInfo);
		void StartLoadingResource(TPopupInfo popupInfo);
		void CleanupCache(List<TPopupInfo> popupInfo);
		Node CreatePopupNode(TPopupInfo popupInfo);
		Task<Node> DownloadAndCreatePopupNode(TPopupInfo popupInfo);
	}
}
