/*
 * Adds nothing to ConnectMethodBase; only a parameterless constructor is declared.
 */
namespace MineRel
{
    class ConnectMethodBT : ConnectMethodBase
    {
        public ConnectMethodBT()
        {

        }
    }
}
