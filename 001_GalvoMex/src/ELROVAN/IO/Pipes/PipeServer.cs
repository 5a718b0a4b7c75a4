using System.Security;

namespace ELROVAN.IO.Pipes
{
}
