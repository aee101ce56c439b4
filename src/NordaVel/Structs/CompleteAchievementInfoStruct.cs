namespace NordaVel.Structs
{
    /// <summary>
    /// Achievement info Class
    /// </summary>
    public class CompleteAchievementInfoStruct
    {
        /// <summary>
        /// Initializes a new instance of the CompleteAchievementInfoStruct class
        /// </summary>
        public CompleteAchievementInfoStruct()
        {
        }

        /// <summary>
        /// Gets or sets Id property
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// Gets or sets GoogleHash property
        /// </summary>
        public string googleHash { get; set; }

        /// <summary>
        /// Gets or sets Status property
        /// </summary>
        public string status { get; set; }
    }
}
