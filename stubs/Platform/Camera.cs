// Stand-in for the phone's camera scanner (IScanner in 001): Scan returns the next line of
// standard input, the text that the camera would read from the QR code.
using System;
using System.Threading.Tasks;
using DorsaTia.QRCode;

namespace Stubs.Platform
{
    public class Camera : IScanner
    {
        public Task<string> Scan()
        {
            return Task.FromResult(Console.In.ReadLine());
        }
    }
}
