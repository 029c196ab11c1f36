// Stand-in for MySQL's EF6 provider: maps the entities' EDM types to MySQL store types and back.
using System;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.Linq;
using System.Xml;

namespace MySql.Data.MySqlClient
{
    internal sealed class MySqlProviderManifest : DbXmlEnabledProviderManifest
    {
        internal const string Token = "MySQL";

        public MySqlProviderManifest()
            : base(XmlReader.Create(typeof(MySqlProviderManifest).Assembly.GetManifestResourceStream("MySql.Data.EntityFramework.ProviderManifest.xml")))
        {
        }

        protected override XmlReader GetDbInformation(string informationType)
        {
            // Every information type throws in this stub, whereas the MySQL provider returns its
            // store schema definition and mapping here.
            throw new NotSupportedException(informationType);
        }

        private PrimitiveType StoreType(string name)
        {
            return GetStoreTypes().Single(t => t.Name == name);
        }

        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            var kind = ((PrimitiveType)edmType.EdmType).PrimitiveTypeKind;
            Facet facet;
            // Only Boolean, Int32, DateTime and String are mapped here; other EDM kinds throw,
            // unlike in the MySQL provider.
            switch (kind)
            {
                case PrimitiveTypeKind.Boolean: return TypeUsage.CreateDefaultTypeUsage(StoreType("bool"));
                case PrimitiveTypeKind.Int32: return TypeUsage.CreateDefaultTypeUsage(StoreType("int"));
                case PrimitiveTypeKind.DateTime: return TypeUsage.CreateDateTimeTypeUsage(StoreType("datetime"), null);
                case PrimitiveTypeKind.String:
                    if (edmType.Facets.TryGetValue("MaxLength", false, out facet) && facet.Value is int)
                        return TypeUsage.CreateStringTypeUsage(StoreType("varchar"), true, false, (int)facet.Value);
                    return TypeUsage.CreateStringTypeUsage(StoreType("longtext"), true, false);
                default: throw new NotSupportedException("EDM type " + kind);
            }
        }

        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            var edm = PrimitiveType.GetEdmPrimitiveType(((PrimitiveType)storeType.EdmType).PrimitiveTypeKind);
            if (edm.PrimitiveTypeKind == PrimitiveTypeKind.String)
            {
                Facet facet;
                if (storeType.EdmType.Name == "varchar" && storeType.Facets.TryGetValue("MaxLength", false, out facet) && facet.Value is int)
                    return TypeUsage.CreateStringTypeUsage(edm, true, false, (int)facet.Value);
                return TypeUsage.CreateStringTypeUsage(edm, true, false);
            }
            return TypeUsage.CreateDefaultTypeUsage(edm);
        }
    }
}
