namespace S3UpdateTools
{
    /// <summary>
    /// The upgrade's result across script runs: each ExecSQL run makes its own UpdateTools, so the
    /// database result is kept for every instance (as Logs keeps its category).
    /// </summary>
    public class UpdateTools
    {
        private static bool updateDbResult = true;

        public bool _updateDbResult
        {
            get { return updateDbResult; }
            set { updateDbResult = value; }
        }

        /// <summary>
        /// The kind of script as the upgrade log names it.
        /// </summary>
        public static string GetUpdateTypeStr(UpdateType type)
        {
            return type.ToString();
        }
    }

    /// <summary>
    /// The kind of script a run executes; the project names none of its members.
    /// </summary>
    public enum UpdateType
    {
    }
}
