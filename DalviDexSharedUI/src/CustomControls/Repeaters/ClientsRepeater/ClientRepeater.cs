/*
 * Repeater of ClientItem rows with a fixed background that reports a tapped client to subscribers
 * through ItemSelected, with its position in the source.
 */
using System;
using System.Linq;
using SharedResources.Styles;
using SharedUI.Controls.Repeaters;
using DalviDex.AssistedLiving.Model;
using Xamarin.Forms;

namespace DalviDexSharedUI.CustomControls.Repeaters.ClientsRepeater
{
    public class ClientRepeater<T> : RenritoRepeater<T, ClientItem> where T : new()
    {
        public event EventHandler<ItemTappedEventArgs> ItemSelected;
        
        public ClientRepeater() : base(0)
        {
            BackgroundColor = SharedStyles.BackgroundColor;
        }       
        /// <summary>
        /// False for a null source or one with zero or one item.
        /// </summary>
        internal bool MultipleItems
        {
            get
            {
                if (ItemsSource != null && ItemsSource.Count() > 1)
                {
                    return true;
                }

                return false;
            }
        }
        
        /// <summary>
        /// Called by the cell after a tap; it raises nothing without subscribers or a null item,
        /// and the index comes from the item's position in a list copy of ItemsSource.
        /// </summary>
        internal void OnItemSelectedEvent(object sender, ClientItem item)
        {
            if (ItemSelected != null && item != null)
            {
                ItemSelected(sender, new ItemTappedEventArgs(null, item, ItemsSource.ToList().IndexOf(item)));
            }
        }
    }    
}
