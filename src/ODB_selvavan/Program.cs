/*
 * Starts the MVC web app with conventional routing and cookie sign-in.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace ODB_selvavan
{
    public class Program
    {
        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Services.AddControllersWithViews();
            // Requests that need sign-in and carry no cookie are sent to /Home/Login.
            builder.Services.AddAuthentication("Cookies").AddCookie(o => o.LoginPath = "/Home/Login");

            var app = builder.Build();
            // Unhandled exceptions in every environment are rendered by Home/Error.
            app.UseExceptionHandler("/Home/Error");
            // The optional id segment is how /Home/Events/{id} receives the model id.
            app.MapControllerRoute("default", "{controller=Home}/{action=Index}/{id?}");
            app.Run();
        }
    }
}
