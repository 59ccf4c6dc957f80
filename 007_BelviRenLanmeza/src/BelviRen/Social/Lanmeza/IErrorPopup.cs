/*
 * Declares an asynchronous error popup that shows a message and returns a bool.
 */
using System.Threading.Tasks;

namespace BelviRen.Social.Lanmeza
{
    public interface IErrorPopup
    {
        Task<bool> Show(string message);
    }
}
