/*
 * Shares one url asynchronously.
 */
using System.Threading.Tasks;

namespace BelviRen.Social.Services
{
    public interface ISharingSevice
    {
        Task ShareUrl(string url);
    }
}
