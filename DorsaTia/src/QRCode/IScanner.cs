/*
 * Abstracts a scan that completes asynchronously with a string result.
 */
using System.Threading.Tasks;

namespace DorsaTia.QRCode
{
    public interface IScanner
    {
        Task<string> Scan();
    }
}
