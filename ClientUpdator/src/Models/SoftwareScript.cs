/*
 * Plain record of one script command with its sort order and its error and success flags; it
 * raises no change notification.
 */
namespace ClientUpdator.Models
{
    public class SoftwareScript : ModelBase
    {

        public string Command { get; set; }
        public int SortOrderId { get; set; }
        public bool RaiseErrorState { get; set; }
        public bool IsSuccess { get; set; }
    }



}
