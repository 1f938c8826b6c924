/*
 * Settable options holder; contexts apply DefaultCommandTimeout to new commands only when it is
 * above zero.
 */
namespace JalviTec.ORM
{
    public class ORMContextConfiguration : IORMContextConfiguration
    {
        public ORMContextConfiguration() { }

        public int DefaultCommandTimeout { get; set; }

        public AopEvents AopEvents { get; set; }
    }
}
