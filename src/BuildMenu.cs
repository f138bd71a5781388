using Microsoft.Xna.Framework;
using MIRELIX;
using Microsoft.Xna.Framework.Graphics;

namespace MIRELIX
{
    /// <summary>
    /// Class for managing our build menu.
    /// Lists the units that can be built together with their prices.
    /// </summary>
    public class BuildMenu
    {
        private MIRELIX.TextOverlayElement UnitListing;
        private MIRELIX.TextOverlayElement PriceListing;
        /// <summary>
        /// Getter/setter for whether this is visible or not.
        /// </summary>
        public bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                visible = value;
            }
        }
        /// <summary>
        /// Setting Visible only stores the flag; it does not show or hide either listing.
        /// </summary>
        private bool visible = false;


        public BuildMenu()
        {
        }

        public void Init()
        {
            UnitListing = MIRELIX.Tanarec.Instance.CreateTextAreaOverlay("", Microsoft.Xna.Framework.Graphics.Color.White, 8, 8);
            UnitListing.X = 0.8f;
            UnitListing.Y = 0.2f;
            UnitListing.Scale = 0.8f;

            // Prices get their own overlay at X 0.95, right of the names at 0.8, with the same Y
            // and Scale so the rows line up.
            PriceListing = MIRELIX.Tanarec.Instance.CreateTextAreaOverlay("", Microsoft.Xna.Framework.Graphics.Color.White, 8, 8);
            PriceListing.X = 0.95f;
            PriceListing.Y = 0.2f;
            PriceListing.Scale = 0.8f;

            foreach (UnitBlueprint bp in UnitBlueprintListing.Instance.BlueprintListing)
            {
                // Blueprints with a CostPrice of zero or less are left out of both columns.
                if (bp.CostPrice > 0)
                {
                    // Name and price are appended together, one line each, so row n of both
                    // listings describes the same unit.
                    UnitListing.Text += bp.Name + "\n";
                    PriceListing.Text += bp.CostPrice + "\n";
                }
            }
        }

        public void Update()
        {
        }

        /// <summary>
        /// Remove it when we close down
        /// </summary>
        public void Terminate()
        {
            MIRELIX.Tanarec.Instance.DestroyOverlay(UnitListing);
            MIRELIX.Tanarec.Instance.DestroyOverlay(PriceListing);
        }

    }
}
