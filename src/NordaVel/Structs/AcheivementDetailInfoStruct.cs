namespace NordaVel.Structs
{
    /// <summary>
    /// Achievement detail info Class
    /// </summary>
    public class AcheivementDetailInfoStruct
    {
        /// <summary>
        /// Initializes a new instance of the AcheivementDetailInfoStruct class
        /// </summary>
        public AcheivementDetailInfoStruct()
        {
        }

        /// <summary>
        /// Gets or sets Desc property
        /// </summary>
        public string desc { get; set; }

        /// <summary>
        /// Gets or sets Id property
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// Gets or sets Name property
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets GoogleHash property
        /// </summary>
        public string googleHash { get; set; }

        /// <summary>
        /// Gets or sets Gems property
        /// </summary>
        public string gems { get; set; }

        /// <summary>
        /// Gets or sets Stars property
        /// </summary>
        public string stars { get; set; }

        /// <summary>
        /// Gets or sets status Property
        /// </summary>
        public string status { get; set; }
    }
}
