namespace DevComponents.WPF.Controls
{
    /// <summary>
    /// Shared settings of a RatingControl's items: the resource key of the style the items take.
    /// </summary>
    public class RatingItemData
    {
        /// <summary>
        /// Set once a RatingControl has taken this data and applied StyleKey as its item container style.
        /// </summary>
        internal bool _raised;

        /// <summary>
        /// Resource key of the RatingItem style.
        /// </summary>
        public object StyleKey { get; set; }

        /// <summary>
        /// True when the owning RatingControl has already applied StyleKey, so an item need not look it up.
        /// </summary>
        public bool StyleKeySet
        {
            get { return _raised; }
        }
    }
}
