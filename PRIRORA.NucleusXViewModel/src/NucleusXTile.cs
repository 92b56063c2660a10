namespace PRIRORA.NucleusXViewModel
{
    using PRIRORA.AssignerLib;
    using PRIRORA.CyrefenViewModel;
    using PRIRORA.AssignerLib.Helpers;

    /// <summary>
    /// This is the main viewmodel for a tile on the NucleusX protocol driver.
    /// </summary>
    /// <seealso cref="PRIRORA.CyrefenViewModel.CyrefenViewModel" />
    public class NucleusXTile : CyrefenViewModel
    {
        /// <summary>
        /// Name of the tile
        /// </summary>
        public CyrefenLabelDisplayViewModel TileName { get; }

        /// <summary>
        /// Selected product name
        /// </summary>
        public CyrefenLabelDisplayViewModel ProductName { get; }

        /// <summary>
        /// Does this tile contain a lot that has been selected
        /// </summary>
        public CyrefenSwitchLedAssignerControlViewModel IsSelected { get; }

        /// <summary>
        /// Identifies a tile
        /// </summary>
        public CyrefenSwitchLedAssignerControlViewModel IdentifyTile { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="NucleusXTile"/> class.
        /// </summary>
        public NucleusXTile()
        {
            // Each control is assigned to its property and registered as a child under its own
            // property name, so the child name always matches the member it backs.
            AddChildViewModel(TileName = new CyrefenLabelDisplayViewModel(), nameof(TileName));
            AddChildViewModel(ProductName = new CyrefenLabelDisplayViewModel(), nameof(ProductName));
            AddChildViewModel(IdentifyTile = new CyrefenSwitchLedAssignerControlViewModel(), nameof(IdentifyTile));
            AddChildViewModel(IsSelected = new CyrefenSwitchLedAssignerControlViewModel(), nameof(IsSelected));
        }


        /// <summary>
        /// Loads the in scope.
        /// </summary>
        /// <param name="scope">The scope.</param>
        public void LoadInScope(ControlIdBuilder scope)
        {
            // Every control is built under the same scope, keyed by its property name, so each
            // tile needs its own scope or the four names would collide between tiles.
            TileName.BuildAssignerControl(scope, nameof(TileName));
            ProductName.BuildAssignerControl(scope, nameof(ProductName));
            // The controls are built in the same order they were added as children in the
            // constructor.
            IdentifyTile.BuildAssignerControl(scope, nameof(IdentifyTile));
            IsSelected.BuildAssignerControl(scope, nameof(IsSelected));
        }
    }
}
