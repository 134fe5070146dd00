/*
 * Base data for list cells: title text, Guid identifier and image path.
 */
using System;
using Xamarin.Forms;

namespace ElraVia.ViewModels
{
    public class CellViewModel
    {
        public string Title { get; set; }

        public Guid Index { get; set; }

        public string ImagePath { get; set; }
    }
}
