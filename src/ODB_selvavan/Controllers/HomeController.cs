/*
 * Serves the MVC pages and JSON endpoints for a vehicle CAN-message catalogue held in an Entity
 * Framework context: manufacturers, their models, CAN messages and event maps that link a message
 * to a model. Read actions load whole tables into view models for the views. The [Authorize] add
 * and delete actions change one entity each and save at once. Validate signs a user in so that
 * those actions become reachable. Export copies the relational data into a LiteDB file, with each
 * model's mapped messages embedded in its vehicle document.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using ODB_selvavan.Models;
using LiteDB;

namespace ODB_selvavan.Controllers
{
    public class HomeController : Controller
    {
        private readonly ILogger<HomeController> _logger;

        private bool logged_in = false;
        /// <summary>
        /// One context is created per controller instance and shared by every action. Entities that
        /// an add action posts are tracked by this context, and it hands out the keys they get on
        /// save.
        /// </summary>
        private can_databaseContext db = new can_databaseContext();
        private Model currentModel = null;
        public HomeController(ILogger<HomeController> logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Loads every manufacturer and model without filtering. The view does any grouping of
        /// models under their manufacturer.
        /// </summary>
        public IActionResult Index()
        {
            List<Manufacturer> manufacturer = db.Manufacturer.ToList<Manufacturer>();
            List<Model> models = db.Model.ToList<Model>();
            MainViewModel main_model = new MainViewModel();
            main_model.manufactures = manufacturer;
            main_model.models = models;

            return View(main_model);
        }

        public IActionResult Login()
        {
            return View();
        }

        /// <summary>
        /// Gives the CAN message page all four tables, so the view can resolve event links to both
        /// models and messages.
        /// </summary>
        public IActionResult CANMessage()
        {
            List<Manufacturer> manufacturer = db.Manufacturer.ToList<Manufacturer>();
            List<Model> models = db.Model.ToList<Model>();
            List<Canmessage> canMessages = db.Canmessage.ToList<Canmessage>();
            List<Eventmap> events = db.Eventmap.ToList<Eventmap>();
            CANViewModel model = new CANViewModel();
            model.manufactures = manufacturer;
            model.models = models;
            model.canmessages = canMessages;
            model.events = events;

            return View(model);
        }

        public IActionResult Events(int? id)
        {
            List<Manufacturer> manufacturer = db.Manufacturer.ToList<Manufacturer>();

            // ToList()[0] throws when no model has this id, and also when id is null, because the
            // comparison then matches nothing.
            Model model = db.Model.Where(s => s.IdModel == id).ToList()[0];

            List<Eventmap> events = db.Eventmap.Where(s => s.ModelIdModel == model.IdModel).ToList<Eventmap>();

            // Reruns the event query but keeps only the message keys. The next line then selects
            // the messages this model does not yet map. For example, if the model maps messages 1
            // and 3 and the table holds 1 to 4, the unused list is 2 and 4.
            int[] used_msg_id = db.Eventmap.Where(s => s.ModelIdModel == model.IdModel).Select(s => s.CanmessageIdcanMessage).ToArray<int>();
            List<Canmessage> unused_canMessages = db.Canmessage.Where(p => used_msg_id.Contains(p.IdcanMessage) == false).ToList<Canmessage>();

            // The full message list goes to the view next to the unused list, so that existing
            // events can show their message details.
            List<Canmessage> canMessages = db.Canmessage.ToList<Canmessage>();
            Console.WriteLine(canMessages.Count());
            EventViewModel value = new EventViewModel();
            value.manufactures = manufacturer;
            value.model = model;
            value.canmessages = canMessages;
            value.unusedcanmessages = unused_canMessages;
            value.events = events;
            return View(value);
        }
        
        /// <summary>
        /// Checks the user name first and the password second, so the JSON message tells apart an
        /// unknown name from a wrong password. The "redirect" field carries that message text, not
        /// a URL.
        /// </summary>
        public ActionResult Validate(User user)
        {
            var q = db.User.Where(s => s.UserName == user.UserName);
            if (q.Any())
            {
                if (q.Where(s => s.Password == user.Password).Any())
                {
                    // Signs in with an identity that holds no claims, under the "Cookies"
                    // authentication type. Wait() blocks until the sign-in cookie is issued, so
                    // the success reply goes out only after it.
                    HttpContext.SignInAsync(new ClaimsPrincipal(new ClaimsIdentity("Cookies"))).Wait();
                    return Json(new { success = true, redirect = "Login Successfull!" });  
                }
                else
                {
                    return Json(new { success = false, redirect = "Invalid Password!" });
                }
            }
            else
            {
                return Json(new { success = false, redirect = "Invalid Email!" });  
            }
        }
    
        /// <summary>
        /// Replies success if a model with the posted id exists and stores it in currentModel.
        /// Nothing else in this controller reads that field.
        /// </summary>
        public ActionResult Configure(Model model)
        {
            var q = db.Model.Where(s => s.IdModel == model.IdModel);
            if (q.Any())
            {
                currentModel = q.ToList()[0];

                return Json(new { success = true, redirect = "Login Successfull!" });  
            }
            else
            {
                return Json(new { success = false, redirect = "Invalid Email!" });  
            }
        }
        /// <summary>
        /// Runs in two passes: first every CAN message becomes a document in "canMessages", then
        /// every model becomes a "vehicles" document with copies of its mapped messages embedded.
        /// Insert always adds new documents, so each call appends to whatever MyData.db already
        /// holds.
        /// </summary>
        public ActionResult Export()
        {
            try
            {
                // The relative path is resolved against the process's current working directory.
                LiteDatabase db_lite = new LiteDatabase(@"MyData.db");

                ILiteCollection<CANMessages> canMessages = db_lite.GetCollection<CANMessages>("canMessages");

                ILiteCollection<Vehicle> vehicles = db_lite.GetCollection<Vehicle>("vehicles");

                List<Canmessage> messages = db.Canmessage.ToList<Canmessage>();

                foreach (Canmessage message in messages)
                {
                    CANMessages value = new CANMessages
                    {
                        BitMask = message.BitMask,
                        Function = message.Function,
                        IsWhen = message.IsWhen,
                        Msg_ID = short.Parse(message.MsgId)
                    };

                    canMessages.Insert(value);
                }

                List<Manufacturer> manufacturers = db.Manufacturer.ToList<Manufacturer>();
                
                List<Model> vehicle_models = db.Model.ToList<Model>();

                foreach (Model vehicle in vehicle_models)
                {
                    List<Eventmap> current_event = db.Eventmap.Where(s => s.ModelIdModel == vehicle.IdModel).ToList<Eventmap>();
    
                    List<CANMessages> supportEvents = new List<CANMessages>();  
                    foreach (Eventmap e in current_event)
                    {
                        CANMessages can_message = new CANMessages
                        {
                            BitMask = e.CanmessageIdcanMessageNavigation.BitMask,
                            Function = e.CanmessageIdcanMessageNavigation.Function,
                            IsWhen = e.CanmessageIdcanMessageNavigation.IsWhen,
                            Msg_ID = short.Parse(e.CanmessageIdcanMessageNavigation.MsgId)
                        };

                        supportEvents.Add(can_message);    
                    }

                    Vehicle v = new Vehicle
                    {
                        Manufacturer = vehicle.ManufacturerIdManufacturerNavigation.ManufacturerName,
                        Manufacturer_ID = vehicle.ManufacturerIdManufacturerNavigation.IdManufacturer,
                        Model = vehicle.ModelName,
                        Model_ID = vehicle.IdModel,
                        year = int.Parse(vehicle.Year),
                        CommunicationSpeed = int.Parse(vehicle.CommunicationSpeed),
                        SupportEvents = supportEvents
                    };

                    vehicles.Insert(v);

                }

            
                db_lite.Dispose();
                return Json(new { success = true, redirect = "Successfully exported data!" });
            }
            catch (Exception e)
            {
                return Json(new { success = false, redirect = e.Message });
            }
            

        }

        /// <summary>
        /// Each add action saves at once. The key reported back is the one the database generated
        /// during SaveChangesAsync.
        /// </summary>
        [Authorize]
        public async Task<ActionResult> AddManufacturerAsync(Manufacturer manufacturer)
        {
            db.Manufacturer.Add(manufacturer);
            await db.SaveChangesAsync();
            return Json(new { success = true, redirect = manufacturer.IdManufacturer });
        }

        /// <summary>
        /// Remove takes the posted object, which carries the id from the request; SaveChangesAsync
        /// then deletes the row with that key.
        /// </summary>
        [Authorize]
        public async Task<ActionResult> DeleteManufacturerAsync(Manufacturer manufacturer)
        {
            db.Manufacturer.Remove(manufacturer);
            await db.SaveChangesAsync();
            return Json(new { success = true, redirect = manufacturer.IdManufacturer });
        }

        [Authorize]
        public async Task<ActionResult> AddModelAsync(Model model)
        {
            db.Model.Add(model);
            await db.SaveChangesAsync();
            return Json(new { success = true, redirect = model.IdModel });
        }
        
        /// <summary>
        /// Unlike the other delete actions, an exception from Remove is only written to the
        /// console, and the save and success reply still follow.
        /// </summary>
        [Authorize]
        public async Task<ActionResult> DeleteModel(Model model)
        {
            try
            {
                db.Model.Remove(model);
            }
            catch (Exception e)
            {
                Console.WriteLine("##########################################");
                Console.WriteLine(e.StackTrace);                
            }

            await db.SaveChangesAsync();
            return Json(new { success = true, redirect = model.IdModel });

        }

        [Authorize]
        public async Task<ActionResult> AddMessageAsync(Canmessage canmessage)
        {
            db.Canmessage.Add(canmessage);
            await db.SaveChangesAsync();
            // Returns the message's Function text instead of a key, unlike the other add and
            // delete actions.
            return Json(new { success = true, redirect = canmessage.Function });
        }

        [Authorize]
        public async Task<ActionResult> DeleteMessageAsync(Canmessage canmessage)
        {
            db.Canmessage.Remove(canmessage);
            await db.SaveChangesAsync();
            return Json(new { success = true, redirect = canmessage.Function });
        }

        [Authorize]
        public async Task<ActionResult> AddEventAsync(Eventmap eventrecord)
        {
            db.Eventmap.Add(eventrecord);
            await db.SaveChangesAsync();
            return Json(new { success = true, redirect = eventrecord.IdEventMap });
        }

        [Authorize]
        public async Task<ActionResult> DeleteEventAsync(Eventmap eventrecord)
        {
            db.Eventmap.Remove(eventrecord);
            await db.SaveChangesAsync();
            return Json(new { success = true, redirect = eventrecord.IdEventMap });
        }

        public IActionResult Privacy()
        {
            return View();
        }

        [ResponseCache(Duration = 0, Location = ResponseCacheLocation.None, NoStore = true)]
        public IActionResult Error()
        {
            // Uses the current Activity id when one exists and falls back to the request's trace
            // identifier otherwise.
            return View(new ErrorViewModel { RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier });
        }
    }
}
