/*
 * Page models that bundle entity lists for the views, plus Vehicle and CANMessages, the shapes
 * that export writes for each model together with its mapped messages.
 */
using System.Collections.Generic;

namespace ODB_selvavan.Models
{
    public class MainViewModel
    {
        public List<Manufacturer> manufactures { get; set; }
        public List<Model> models { get; set; }
    }

    public class CANViewModel
    {
        public List<Manufacturer> manufactures { get; set; }
        public List<Model> models { get; set; }
        public List<Canmessage> canmessages { get; set; }
        public List<Eventmap> events { get; set; }
    }

    public class EventViewModel
    {
        public List<Manufacturer> manufactures { get; set; }
        public Model model { get; set; }
        public List<Canmessage> canmessages { get; set; }
        /// <summary>
        /// Messages not yet mapped to the model; the events page offers them as choices.
        /// </summary>
        public List<Canmessage> unusedcanmessages { get; set; }
        public List<Eventmap> events { get; set; }
    }

    public class ErrorViewModel
    {
        public string RequestId { get; set; }
    }

    public class CANMessages
    {
        public string BitMask { get; set; }
        public string Function { get; set; }
        public string IsWhen { get; set; }
        /// <summary>
        /// This is a short, so a MsgId string such as "1234" must parse into -32768..32767, and the
        /// tests expect a non-numeric id like "x1" to make export report an error.
        /// </summary>
        public short Msg_ID { get; set; }
    }

    public class Vehicle
    {
        public string Manufacturer { get; set; }
        public int Manufacturer_ID { get; set; }
        public string Model { get; set; }
        public int Model_ID { get; set; }
        /// <summary>
        /// These are numeric here, while Model stores Year and CommunicationSpeed as strings, so
        /// filling a Vehicle needs a conversion.
        /// </summary>
        public int year { get; set; }
        public int CommunicationSpeed { get; set; }
        public List<CANMessages> SupportEvents { get; set; }
    }
}
