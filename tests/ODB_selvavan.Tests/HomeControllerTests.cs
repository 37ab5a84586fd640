/*
 * Integration tests that drive the Home actions over HTTP through an in-memory host. They check
 * the effects in MySQL through a separate context and in a LiteDB file. The constructor seeds a
 * user with a random name and signs the main client in through Validate. Helpers post form fields,
 * read the JSON reply's "redirect" or "success" value, and build manufacturers, models and
 * messages with unique names so that tests sharing one database do not see each other's rows.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using LiteDB;
using Microsoft.AspNetCore.Mvc.Testing;
using ODB_selvavan.Models;
using Xunit;

namespace ODB_selvavan.Tests
{
    public class HomeControllerTests : IClassFixture<WebApplicationFactory<Program>>
    {
        /// <summary>
        /// The client is signed in and keeps its cookie. The anonymous client never signs in.
        /// </summary>
        private readonly HttpClient client, anonymous;
        /// <summary>
        /// This is a separate context that reads straight from the database the app writes to, so
        /// assertions see committed rows.
        /// </summary>
        private readonly can_databaseContext db = new can_databaseContext();
        private readonly string user = Unique();

        public HomeControllerTests(WebApplicationFactory<Program> factory)
        {
            client = factory.CreateClient();
            anonymous = factory.CreateClient();
            db.User.Add(new User { UserName = user, Password = "secret" });
            db.SaveChanges();
            Post("Validate", ("UserName", user), ("Password", "secret")).Wait();
        }

        private static string Unique()
        {
            // Produces "t" plus 12 hex digits of a new GUID, for example "t3f9a0c1b2d4e", which is
            // unique enough to tell each test's rows apart.
            return "t" + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        /// <summary>
        /// Every posted action is expected to answer with JSON; a non-JSON reply makes Parse throw
        /// and fails the test.
        /// </summary>
        private async Task<JsonElement> Post(string action, params (string, string)[] fields)
        {
            var form = new FormUrlEncodedContent(fields.ToDictionary(f => f.Item1, f => f.Item2));
            var response = await client.PostAsync("/Home/" + action, form);
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }

        private async Task<string> Redirect(string action, params (string, string)[] fields)
        {
            return (await Post(action, fields)).GetProperty("redirect").ToString();
        }

        private async Task<bool> Success(string action, params (string, string)[] fields)
        {
            return (await Post(action, fields)).GetProperty("success").GetBoolean();
        }

        private async Task<string> AddModel(string name)
        {
            // The "redirect" value of AddManufacturer carries the new manufacturer id, which
            // becomes the model's ManufacturerIdManufacturer. The "redirect" value of AddModel
            // carries the model id.
            string manufacturerId = await Redirect("AddManufacturer", ("ManufacturerName", name));
            return await Redirect("AddModel", ("ModelName", name), ("Year", "2020"), ("CommunicationSpeed", "500"),
                ("ManufacturerIdManufacturer", manufacturerId));
        }

        private async Task<string> AddMessage(string function, string msgId = "291")
        {
            await Post("AddMessage", ("MsgId", msgId), ("BitMask", "FF"), ("Function", function), ("IsWhen", "1"));
            // The id is found by the unique function name. Single throws if no row or more than
            // one row matches.
            return db.Canmessage.Single(s => s.Function == function).IdcanMessage.ToString();
        }

        [Fact]
        public async Task ManufacturersAndModelsComeAndGo()
        {
            string name = Unique();
            string modelId = await AddModel(name);
            // The manufacturer id is read back from the database because AddModel returns only the
            // model id.
            int manufacturerId = db.Model.Single(s => s.ModelName == name).ManufacturerIdManufacturer;

            await Post("DeleteModel", ("IdModel", modelId));
            Assert.False(db.Model.Any(s => s.ModelName == name));
            await Post("DeleteManufacturer", ("IdManufacturer", manufacturerId.ToString()));
            Assert.False(db.Manufacturer.Any(s => s.ManufacturerName == name));
        }

        [Fact]
        public async Task MessagesComeAndGo()
        {
            string function = Unique();
            await Post("DeleteMessage", ("IdcanMessage", await AddMessage(function)));
            Assert.False(db.Canmessage.Any(s => s.Function == function));
        }

        [Fact]
        public async Task EventsMapAMessageToAModel()
        {
            int modelId = int.Parse(await AddModel(Unique()));
            int messageId = int.Parse(await AddMessage(Unique()));
            string id = await Redirect("AddEvent", ("ModelIdModel", modelId.ToString()), ("CanmessageIdcanMessage", messageId.ToString()));
            Assert.True(db.Eventmap.Any(s => s.ModelIdModel == modelId && s.CanmessageIdcanMessage == messageId));

            await Post("DeleteEvent", ("IdEventMap", id));
            // The model has only this one event, so no row for it may remain.
            Assert.False(db.Eventmap.Any(s => s.ModelIdModel == modelId));
        }

        [Fact]
        public async Task ValidateChecksTheNameThenThePassword()
        {
            Assert.True(await Success("Validate", ("UserName", user), ("Password", "secret")));
            // An existing name with a wrong password and an unknown name produce different
            // messages in "redirect".
            Assert.Equal("Invalid Password!", await Redirect("Validate", ("UserName", user), ("Password", "wrong")));
            Assert.Equal("Invalid Email!", await Redirect("Validate", ("UserName", Unique()), ("Password", "secret")));
        }

        [Fact]
        public async Task ConfigureNeedsAnExistingModel()
        {
            Assert.True(await Success("Configure", ("IdModel", await AddModel(Unique()))));
            // Identity ids start above zero, so -1 matches no model.
            Assert.False(await Success("Configure", ("IdModel", "-1")));
        }

        [Fact]
        public async Task ExportWritesVehiclesWithTheirEventsOrTheParseError()
        {
            string name = Unique();
            string modelId = await AddModel(name);
            // MsgId "1234" is expected to come out as Msg_ID 1234 in the exported vehicle.
            await Post("AddEvent", ("ModelIdModel", modelId), ("CanmessageIdcanMessage", await AddMessage(name, "1234")));

            Assert.True(await Success("Export"));
            // Export writes to MyData.db in the working directory, and the test opens that same
            // file.
            using (var lite = new LiteDatabase("MyData.db"))
            {
                Vehicle vehicle = lite.GetCollection<Vehicle>("vehicles").FindOne(v => v.Model == name);
                Assert.Equal(name, vehicle.Manufacturer);
                Assert.Equal(1234, Assert.Single(vehicle.SupportEvents).Msg_ID);
            }

            string badId = await AddMessage(Unique(), "x1");
            // A message whose MsgId does not parse makes Export return the error text, quoting
            // 'x1', in "redirect".
            Assert.Contains("'x1'", await Redirect("Export"));
            // The bad message is removed so that it does not stay in the shared database and break
            // later Export calls.
            await Post("DeleteMessage", ("IdcanMessage", badId));
        }

        [Fact]
        public async Task IndexListsManufacturersAndModels()
        {
            string name = Unique();
            string modelId = await AddModel(name);
            string page = await client.GetStringAsync("/");
            // These fragments pin the index markup: the manufacturer name precedes its hidden
            // delete field, and each model links to its events page followed by name, year and
            // speed.
            Assert.Contains(name + " <input type=\"hidden\" name=\"IdManufacturer\"", page);
            Assert.Contains($"/Home/Events/{modelId}\">{name}</a> {name} 2020 500", page);
        }

        [Fact]
        public async Task CANMessageListsMessages()
        {
            string function = Unique();
            await AddMessage(function);
            Assert.Contains($"291 FF {function} 1", await client.GetStringAsync("/Home/CANMessage"));
        }

        [Fact]
        public async Task EventsListsTheMappedAndOffersTheUnusedMessages()
        {
            string modelId = await AddModel(Unique());
            string mapped = Unique(), unused = Unique();
            await Post("AddEvent", ("ModelIdModel", modelId), ("CanmessageIdcanMessage", await AddMessage(mapped)));
            await AddMessage(unused);

            string page = await client.GetStringAsync("/Home/Events/" + modelId);
            // A mapped message is listed with a form input. Only unused messages appear as
            // dropdown options.
            Assert.Contains($"291 {mapped} <input", page);
            Assert.Contains($"291 {unused}</option>", page);
            Assert.DoesNotContain($"291 {mapped}</option>", page);
        }

        [Theory]
        [InlineData("/Home/Privacy", "<h1>Privacy</h1>")]
        [InlineData("/Home/Events/-1", "Request ID: 00-")]
        [InlineData("/Home/AddManufacturer", "name=\"Password\"")]
        public async Task PagesRender(string path, string expected)
        {
            Assert.Contains(expected, await (await anonymous.GetAsync(path)).Content.ReadAsStringAsync());
        }
    }
}
