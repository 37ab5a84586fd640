/*
 * Entity classes that the context maps to database tables: manufacturers, their models, CAN
 * messages, event rows that link a model to a message, and users keyed by name.
 */
using System.ComponentModel.DataAnnotations;

namespace ODB_selvavan.Models
{
    public class Manufacturer
    {
        [Key]
        public int IdManufacturer { get; set; }
        public string ManufacturerName { get; set; }
    }

    public class Model
    {
        [Key]
        public int IdModel { get; set; }
        public string ModelName { get; set; }
        public string Year { get; set; }
        public string CommunicationSpeed { get; set; }
        /// <summary>
        /// Holds Manufacturer.IdManufacturer, and the navigation property below carries the same
        /// manufacturer when it is loaded.
        /// </summary>
        public int ManufacturerIdManufacturer { get; set; }
        public Manufacturer ManufacturerIdManufacturerNavigation { get; set; }
    }

    public class Canmessage
    {
        [Key]
        public int IdcanMessage { get; set; }
        public string MsgId { get; set; }
        public string BitMask { get; set; }
        public string Function { get; set; }
        public string IsWhen { get; set; }
    }

    public class Eventmap
    {
        [Key]
        public int IdEventMap { get; set; }
        /// <summary>
        /// Plain model id with no navigation property, unlike the message side of this row.
        /// </summary>
        public int ModelIdModel { get; set; }
        public int CanmessageIdcanMessage { get; set; }
        public Canmessage CanmessageIdcanMessageNavigation { get; set; }
    }

    public class User
    {
        /// <summary>
        /// The name is the key, so a second user with the same name cannot be saved.
        /// </summary>
        [Key]
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
