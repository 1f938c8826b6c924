/*
 * Holds the ORM context settings: a default command timeout and a set of AOP events, each exposed
 * as a settable property.
 */
using JalviTec.ORM;

namespace TelriDor.DbConnection.Configuration
{
	class DbConfiguration : IORMContextConfiguration
	{
        public DbConfiguration(int tineOut = 0, AopEvents aopEvents = null)
        {

        }
        public int DefaultCommandTimeout { get; set; }
        public AopEvents AopEvents { get; set; }
    }
}
