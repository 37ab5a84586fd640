/*
 * EF Core context over the MySQL can_database, with one set per entity. It configures its own
 * connection, so code can create it with new and no injected options, as the tests do.
 */
using Microsoft.EntityFrameworkCore;

namespace ODB_selvavan.Models
{
    public class can_databaseContext : DbContext
    {
        public DbSet<Manufacturer> Manufacturer { get; set; }
        public DbSet<Model> Model { get; set; }
        public DbSet<Canmessage> Canmessage { get; set; }
        public DbSet<Eventmap> Eventmap { get; set; }
        public DbSet<User> User { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            string connection = "server=localhost;database=can_database;user=can;password=can";
            // AutoDetect connects to the server to read its version when the options are built.
            optionsBuilder.UseMySql(connection, ServerVersion.AutoDetect(connection));
        }
    }
}
