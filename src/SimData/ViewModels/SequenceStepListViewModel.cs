/*
 * Flat row shape for a sequence step list, carrying the process, resource and object names, a
 * description, the start and end times, a duration and the sequence name. Every property is
 * auto-implemented with no logic.
 */
using SimData.Models;
using SimData.ViewModels;
using SQLite;
using System;

namespace SimData.ViewModels
{
    class SequenceStepListViewModel
    {
        #region variables
        public float duration { get; set; }
        public int itemID { get; set; }
        #endregion
        #region definitions
        public string ProcessName { get; set; }
        public string ResourceName { get; set; }

        public string ObjectName { get; set; }

        public string Description { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string SequenceName { get; set; }
        #endregion
    }
}
