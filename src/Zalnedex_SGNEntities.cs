/*
 * Entity Framework context exposing TbClientes, built from the named connection string
 * Zalnedex_SGNEntities or from one the caller passes.
 */
namespace ralsaRa.Model
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;

    public class Zalnedex_SGNEntities : DbContext
    {
        public Zalnedex_SGNEntities()
            : base("name=Zalnedex_SGNEntities")
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Throwing here blocks Code First model building, so the model must come from the
            // mapping the connection string names.
            throw new UnintentionalCodeFirstException();
        }

        public virtual DbSet<TbClientes> TbClientes { get; set; }

        public Zalnedex_SGNEntities(string conn)
            : base(conn)
        {
        }
    }
}
