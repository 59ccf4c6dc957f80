/*
 * Shares a URL string asynchronously; the task carries no result.
 */
using System.Threading.Tasks;

namespace BelviRen.Social.Services
{
    public interface ISharingSevice
    {
        Task ShareUrl(string url);
    }
}
