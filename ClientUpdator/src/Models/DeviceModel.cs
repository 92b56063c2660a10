/*
 * Plain device record whose auto-properties raise no notification; only the Id inherited from
 * ModelBase notifies.
 */
namespace ClientUpdator.Models
{
    public class DeviceModel : ModelBase
    {
        public string DeviceId { get; set; }
        public string FirebaseToken { get; set; }
        public string ResponseDeviceId { get; set; }
    }
}
