using System.Security;
using dl = GalvoMex.StringDecoder;

namespace ELROVAN.IO.Pipes
{
}
