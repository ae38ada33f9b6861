/*
 * Flat row shape for a list of process steps, carrying display names, the step's start and end
 * times, a colour, and start and end visibility strings. Every property is auto-implemented with
 * no logic, and nothing is read from the database here.
 */
using System;
using SimData.ViewModels;
using Xamarin.Forms;

namespace SimData.ViewModels
{
    public class MultiProcessListView
    {
        #region variables
        public int itemID { get; set; }
        public int ListID { get; set; }
        public float duration { get; set; }
        public Color Color { get; set; }
        public String StartVisibility { get; set;  }
        public string EndVisibility { get; set; }

        public bool Reset { get; set; }
        #endregion
        #region definitions
        public string ProcessName { get; set; }

        public string ResourceName { get; set; }

        public string ObjectName { get; set; }

        public string Description { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }
        #endregion
    }
}
