// Stand-in for MySQL's EF6 provider (MySql.Data.EntityFramework), which no registry here serves.
// Own code, written from what EF6 hands a provider: the manifest, and MySQL text for the query
// and insert command trees that the application's management-database calls produce.
using System;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;

namespace MySql.Data.MySqlClient
{
    public sealed class MySqlProviderServices : DbProviderServices
    {
        public static readonly MySqlProviderServices Instance = new MySqlProviderServices();

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return MySqlProviderManifest.Token;
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return new MySqlProviderManifest();
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            var command = new MySqlCommand();
            command.CommandText = new MySqlSqlGenerator(command).Generate(commandTree);
            return CreateCommandDefinition(command);
        }
    }
}
