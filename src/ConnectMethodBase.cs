/*
 * Declares an empty internal class that has no members or behavior.
 */
using System.Management;
using System.Net.NetworkInformation;
using System.Security.Cryptography;


namespace MineRel
{
    internal class ConnectMethodBase
    {
    }
}
