/*
 * Checks the reference lookups that the storage renders as XML option lists, namely the region and
 * raion picker and the claim types. It also covers the organization lifecycle, office-tree
 * storage, application file names and SQL filter fragments. Values pulls the value attributes out
 * of an option list by XPath, so each assertion compares plain string arrays. ReferenceTests runs
 * against the seeded database, while FilterTests only compares the SQL text the filter methods
 * return and executes none of it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Dapper;
using NLog;
using UniversalQuery.Data;
using UniversalQuery.Data.Entities;
using UniversalQuery.Data.Entities.Application;
using UniversalQuery.Data.Entities.CLDI;
using Xunit;

namespace Data.Tests
{
    public class ReferenceTests : Storage
    {
        /// <summary>
        /// The default XPath takes every option anywhere; callers narrow it to one optgroup or to
        /// the options marked selected.
        /// </summary>
        private static string[] Values(XmlDocument options, string xpath = "//option")
        {
            return options.SelectNodes(xpath).Cast<XmlElement>().Select(o => o.GetAttribute("value")).ToArray();
        }

        [DbFact]
        public void RegionAndRaionPicker()
        {
            var admin = Admin();
            // Region codes are three digits and raion codes six. The raion passed as the second
            // argument comes back marked selected='1'.
            var all = Db.GetReRa(admin, "087005", false, false, false);
            Assert.Equal(new[] { "087", "087001", "087005", "060", "060001" }, Values(all, "//optgroup[@label!='Прочие']/option"));
            Assert.Equal("087005", ((XmlElement)all.SelectSingleNode("//option[@selected='1']")).GetAttribute("value"));
            // Region 045 appears only in the separate group labelled Прочие.
            Assert.Equal(new[] { "045" }, Values(all, "//optgroup[@label='Прочие']/option"));

            // A clerk in division 110000000 gets just raion 087005 even with all three flags true,
            // which agrees with the RAION filter result in FiltersRunInQueries.
            var clerk = User("clerk", 110000000);
            clerk.ID = Db.Add(admin, clerk);
            Assert.Equal(new[] { "087005" }, Values(Db.GetReRa(clerk, null, true, true, true)));
        }

        [DbFact]
        public void ClaimTypes()
        {
            var admin = Admin();
            // GetAllClaimTypes returns three short names, while the option list holds only two
            // values, each formed as type;method code, for example Claim;01.
            Assert.Equal(new[] { "Назначение", "Доставка", "Упрощенное" }, Db.GetAllClaimTypes().Select(t => t.ShortName));
            Assert.Equal(new[] { "Claim;01", "Claim;02" }, Values(Db.GetClaimTypes()));
            Assert.Equal(new[] { "Claim;02" }, Values(Db.GetClaimTypes("Claim;02"), "//option[@selected='1']"));

            var clerk = User("clerk", 111000000);
            clerk.ID = Db.Add(admin, clerk);
            var access = Db.GetAccess(clerk.ID);
            // GetAccess returns entries in the order shown in UserTests, so index 1 is the second
            // claim type; granting it leaves the clerk with Claim;02 alone.
            access[1].Available = 1;
            Db.Store(admin, clerk.ID, access);
            Assert.Equal(new[] { "Claim;02" }, Values(Db.GetClaimTypes(clerk, null, null)));
            // For the admin, both types are listed, and the one matching the given type and method
            // code is marked selected.
            Assert.Equal(new[] { "Claim;01", "Claim;02" }, Values(Db.GetClaimTypes(admin, "Claim", "01")));
            Assert.Equal(new[] { "Claim;01" }, Values(Db.GetClaimTypes(admin, "Claim", "01"), "//option[@selected='1']"));

            // Marking Claim;02 disabled through ClaimChangeDuration drops it from the option list.
            Assert.True(Db.ClaimChangeDuration(new EnumItem { CLAIM_TYPE = "Claim", CLAIM_METHOD_CODE = "02", SHORT_NAME = "Дост", DURATION = 10, DISABLED = true }));
            Assert.Equal(new[] { "Claim;01" }, Values(Db.GetClaimTypes()));
        }

        [DbFact]
        public void OrganizationsAreClosedAndDeletedOnlyWhenFree()
        {
            var admin = Admin();
            var org = new Organization { ID = "087005000001", ShortName = "ООО Ромашка", FullName = "Общество", Info = " ", Chief = "", Contacts = "", Successor = "087005000002" };
            Assert.Equal("087005000001", Db.Add(admin, org));
            Db.Add(admin, new Organization { ID = "087005000002", ShortName = "Преемник", FullName = "Преемник" });
            var read = Db.GetOrganization("087005000001");
            Assert.Equal("ООО Ромашка", read.ShortName);
            // Chief was stored as empty text and reads back as null.
            Assert.Null(read.Chief);
            read.ShortName = "ООО Ромашка 2";
            Assert.True(Db.Store(admin, read));
            Assert.Equal("ООО Ромашка 2", Db.GetOrganization("087005000001").ShortName);

            var list = ClaimTests.Package("087005000001", "11223344595");
            var id = Db.InsertZip(admin, list);
            list.Item = ClaimTests.Entry("087005000001", "11223344595");
            Db.UpdateZip(admin, id, list);

            // Still used by the claim list: refused, and the row stays.
            Assert.Throws<ApplicationException>(() => Db.DeleteOrganization(admin, "087005000001"));
            Assert.NotNull(Db.GetOrganization("087005000001"));

            // Closing sets Closed to 1 and hands the claim entry over to the organization named in
            // Successor.
            Assert.True(Db.CloseOrganization(admin, "087005000001"));
            Assert.Equal(1, Db.GetOrganization("087005000001").Closed);
            Assert.Equal("087005000002", Db.Conn.ExecuteScalar<string>("SELECT ORG FROM CLAIM_ENTRY"));

            // An organization with no claims can be deleted outright.
            Db.Add(admin, new Organization { ID = "087005000003", ShortName = "Свободная", FullName = "Свободная" });
            Assert.True(Db.DeleteOrganization(admin, "087005000003"));
            Assert.Null(Db.GetOrganization("087005000003"));
            // Six history rows match the three adds, the store, the close and the one successful
            // delete; the refused delete leaves none.
            Assert.Equal(6, Count("ORGANIZATION_HISTORY"));
        }

        [DbFact]
        public void OfficeTreeIsStoredAndRead()
        {
            var admin = Admin();
            var items = new List<CLDITreeItem>
            {
                new CLDITreeItem { Region = 87, GU = 1, Raion = 5, Name = "Тверской", District = "Центральный" },
                new CLDITreeItem { Region = 87, GU = 2, Raion = 10, Name = "Аэропорт", District = "Северный" },
                new CLDITreeItem { Region = 60, GU = 11, Raion = 1, Name = "Балашиха" },
            };
            Db.Store(admin, "tree.xml", Encoding.UTF8.GetBytes("<tree/>"), items);
            // The same items stored under a second file name give a second history entry.
            Db.Store(admin, "tree2.xml", Encoding.UTF8.GetBytes("<tree/>"), items);

            var history = Db.GetCLDISimpleHistory(admin, CLDIHistoryFilter.Empty);
            Assert.Equal(2, history.Count);
            // FULL_NAME joins last name (the login in User), first name and the empty middle name
            // with spaces, which is why it ends in a space.
            Assert.Equal("admin Иван ", history[0].FULL_NAME);
            // The history lists newest first, so entry 1 is the earlier tree.xml.
            Assert.Equal("tree.xml", Db.GetCLDIHistory(history[1].ID).FILENAME);
            Assert.Equal("Тверской", Db.GetCLDI(DateTime.Now, 87, 5).NAME);

            Assert.Equal(new[] { "87", "60" }, Db.GetRegions().Select(r => r.Code));
            // District codes are the GU padded to two digits and raion codes are padded to three,
            // so GU 2 with raion 10 gives 87/02/010. A row without a District name gets no
            // district code even though its GU is 11.
            Assert.Equal(new[] { "01:Центральный", "02:Северный" }, Db.GetDistricts().Select(d => d.Code + ":" + d.Name));
            Assert.Equal(new[] { "87/01/005", "87/02/010", "60//001" }, Db.GetRaions().Select(r => r.RegionCode + "/" + r.DistrictCode + "/" + r.Code));
        }

        [DbFact]
        public void ApplicationFiles()
        {
            // UpdateFile changes the name GetActualName reports; once the simple row is gone from
            // DOWNLOADS, the lookup for the simplified archive throws InvalidOperationException.
            Assert.Equal("list.zip", Db.GetActualName(AppName.ListZip));
            Assert.True(Db.UpdateFile(AppName.ListZip, "list.U.zip"));
            Assert.Equal("list.U.zip", Db.GetActualName(AppName.ListZip));
            Db.Conn.Execute("DELETE FROM DOWNLOADS WHERE NAME = 'simple'");
            Assert.Throws<InvalidOperationException>(() => Db.GetActualName(AppName.SimplifiedZip));
        }

        [DbFact]
        public void FiltersRunInQueries()
        {
            var admin = Admin();
            var db = (DB2StorageData)Db;
            // With division 110000000 and no organization, the returned DivisionFilter keeps only
            // raion 5 when run against RAION.
            var filter = db.WhereDivisionOrOrgFilter(admin, 110000000, null, "t.RE", "t.ID", "t.ORG");
            Assert.Equal(new[] { 5 }, Db.QueryObjects<int>("SELECT t.ID FROM RAION t WHERE " + filter.DivisionFilter));
            Assert.Equal(new[] { "Арбат" }, Db.QueryObjects<string>("SELECT N FROM RAION WHERE RE = ? AND ID = ?", new { re = 87, id = 1 }));
            // The organization fragment works inside a real WHERE clause: combined with ID = 87,
            // it still returns region 87.
            Assert.Equal(new[] { 87 }, Db.QueryObjects("SELECT ID FROM REGION WHERE " + db.WhereOrgFilter(User("x", 110000000), null, "'087005000001'") + " AND ID = 87", 0));
        }
    }

    public class FilterTests
    {
        /// <summary>
        /// These checks only compare the SQL text returned, so no query is run.
        /// </summary>
        private readonly DB2StorageData _db = new DB2StorageData(LogManager.GetCurrentClassLogger(), "Host=unused");

        [Fact]
        public void FiltersFollowUserDivisionAndOrganization()
        {
            var admin = new SysUserData { IsAdmin = true, Division = 100000000 };
            var clerk = new SysUserData { Division = 110000000 };
            // An admin without a division gets (1=1), and a clerk gets a tuple IN over
            // DIVISION_RERA for the clerk's own division.
            Assert.Equal("(1=1)", _db.WhereDivisionFilterInReRa(admin, null, "r", "a"));
            Assert.Equal("( (r, a) IN (SELECT DISTINCT RE, RA FROM DIVISION_RERA WHERE CODE=110000000) )", _db.WhereDivisionFilterInReRa(clerk, null, "r", "a"));
            // Quotes in the organization value are doubled: A'B becomes 'A''B'.
            Assert.Equal("( e.ORG = 'A''B' )", _db.WhereOrgFilter("A'B"));
            Assert.Equal("( 1=1 )", _db.WhereOrgFilter(null));

            // A given organization takes precedence: Org filters by it and DivisionFilter becomes
            // (2=2). Without one, the explicit division 120000000 is used in place of the user's
            // own.
            var both = _db.WhereDivisionOrOrgFilter(clerk, 120000000, "087", "r", "a", "o");
            Assert.Equal("( o = '087' )", both.Org);
            Assert.Equal("(2=2)", both.DivisionFilter);
            Assert.Contains("CODE=120000000", _db.WhereDivisionOrOrgFilter(clerk, 120000000, null, "r", "a", "o").DivisionFilter);

            Assert.Equal("(1=1)", _db.WhereDivisionFilter(admin, null, "u"));
            // An explicit division limits even an admin to that division's children in
            // DIVISION_CHILDS.
            Assert.Equal("( u IN (SELECT DISTINCT CH FROM DIVISION_CHILDS WHERE P=120000000) )", _db.WhereDivisionFilter(admin, 120000000, "u"));
            Assert.Contains("flt.Code=110000000", _db.WhereOrgFilter(clerk, null, "e.ORG"));
        }
    }
}
