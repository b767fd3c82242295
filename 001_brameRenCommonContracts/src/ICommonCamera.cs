/*
 * Minimal camera contract: a name and an asynchronous capture to a file.
 */
using System.Threading.Tasks;

namespace brameRen.Common.Contracts
{
    public interface ICommonCamera
    {
        string Name { get; }
        Task Capture(string fileName);
    }
}
