/*
 * Code and message pair from the ISU API, which IsuAgent logs after login.
 */
namespace Braroro.Elvovia.TC.Omnia.IsuVehicleAdapter.IsuApi.DataModel
{
    public class Status
    {
        public int Code { get; set; }

        public string Message { get; set; }

        public override string ToString() => $"{nameof(Code)}:{Code}, {nameof(Message)}:{Message}";
    }
}
