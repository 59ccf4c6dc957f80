/*
 * Accepts any URL and returns a completed task without sharing anything.
 */
using System.Threading.Tasks;
using BelviRen.Utils;

namespace BelviRen.Social.Services
{
    public class SharingSeviceStub : ISharingSevice
    {
        public Task ShareUrl(string url)
        {
            return Task.FromResult(NullType.Value);
        }
    }
}
