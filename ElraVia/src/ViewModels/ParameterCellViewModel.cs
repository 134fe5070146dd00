/*
 * Holds one AiForms CellBase, so a ready-built cell can travel as data.
 */
using AiForms.Renderers;

namespace ElraVia.ViewModels
{
    public class ParameterCellViewModel
    {
        public CellBase ParamView { get; set; }
    }
}
