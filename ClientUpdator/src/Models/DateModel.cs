/*
 * Holds a single DateTime value and raises no change notification.
 */
using System;

namespace ClientUpdator.Models
{
    public class DateModel
    {
        public DateTime Date { get; set; }
    }
}
