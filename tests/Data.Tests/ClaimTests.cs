/*
 * Drives a claim and a registry through the storage layer: InsertZip creates the archive row,
 * UpdateZip attaches the parsed item, ChangeClaim moves the state, delivery is recorded and the
 * row is deleted. Package and Entry build a matching list and item for an organization and SNILS,
 * and ReferenceTests reuses them to put a claim in place. Each step is checked against history row
 * counts and direct SQL reads, which is reliable because the seed is replayed before every test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using UniversalQuery.Data.Entities;
using UniversalQuery.Data.Entities.Registry;
using UniversalQuery.Framework.Exchange;
using Xunit;

namespace Data.Tests
{
    public class ClaimTests : Storage
    {
        /// <summary>
        /// Builds the archive row for an organization and SNILS; its three ZIP bytes are what
        /// GetClaimZip returns later, and Error carries a control character.
        /// </summary>
        internal static ClaimListData Package(string org, string snils)
        {
            var list = new ClaimListData
            {
                FileName = "claim.zip", Org = org, Reg = 87, Rai = 5, Snils = snils, ClaimType = "Claim", ClaimCode = "01",
                ZIP = new byte[] { 1, 2, 3 }, MD5bytes = new byte[] { 4 }, Error = "bad\u0001char"
            };
            return list;
        }

        internal static ClaimItemData Entry(string org, string snils)
        {
            // The body starts with a byte-order mark before the XML, yet GetClaimBody still yields
            // a document, as the Snils read below shows.
            return new ClaimItemData
            {
                Body = Encoding.UTF8.GetBytes("\uFEFF<Request><Snils>" + snils + "</Snils></Request>"), Dat = DateTime.Now,
                Org = org, Reg = 87, Rai = 5, Snils = snils, FName = "Иван", LName = "Иванов", MName = "Иванович",
                BDate = new DateTime(1960, 5, 12), RDate = new DateTime(2022, 5, 12), ClaimType = "Claim", ClaimCode = "01"
            };
        }

        [DbFact]
        public void ClaimGoesThroughItsStates()
        {
            var admin = Admin();
            var list = Package("087-005-000001", "11223344595");
            // InsertZip returns a positive id; the item is attached only afterwards, through
            // UpdateZip with that id.
            var id = Db.InsertZip(admin, list);
            Assert.True(id > 0);
            list.Item = Entry("087-005-000001", "11223344595");
            Assert.True(Db.UpdateZip(admin, id, list));
            // Insert and update each leave a list history row, while the single attached item
            // gives one claim history row.
            Assert.Equal(2, Count("CLAIM_LIST_HISTORY"));
            Assert.Equal(1, Count("CLAIM_HISTORY"));

            var zip = Db.GetClaimZip(id);
            // The eleven-digit SNILS is read back in grouped form: 11223344595 becomes 112-233-445
            // 95.
            Assert.Equal("112-233-445 95", zip.Snils);
            Assert.Equal(new byte[] { 1, 2, 3 }, zip.Zip);
            var body = Db.GetClaimBody(id);
            Assert.Equal("11223344595", body.Body.SelectSingleNode("/Request/Snils").InnerText);
            // A new body starts at version 0, and the accepted change below raises it to 1.
            Assert.Equal(0, body.Version);
            Assert.Equal(id, Db.FindClaimBodyList("Claim", "11223344595").Single().ID);
            Assert.Empty(Db.FindClaimBodyList("Claim", "00000000000"));

            // One change chains status 16, a move to region 60 and a NOTIFY_WAIT response.
            Assert.True(Db.ChangeClaim(new ChangeStatementState(body, admin).ToStatus(16).ToMove(60, 1).ToResponse(ResponseEnum.NOTIFY_WAIT)));
            // The same (now stale) version is refused.
            Assert.False(Db.ChangeClaim(new ChangeStatementState(body, admin).ToStatus(11)));
            var moved = Db.GetClaimBody(id);
            Assert.Equal(16, moved.Status);
            Assert.Equal(1, moved.Version);
            // The move shows in CLAIM_STATUS.REG, and the new status is mirrored onto CLAIM_LIST.
            Assert.Equal(60, Db.Conn.ExecuteScalar<int>("SELECT REG FROM CLAIM_STATUS"));
            Assert.Equal(16, Db.Conn.ExecuteScalar<int>("SELECT STATUS FROM CLAIM_LIST"));

            // This change starts from the re-read body, so its version is current. It sets the
            // response bytes and file name, marks the response sent and adds one attached file.
            Assert.True(Db.ChangeClaim(new ChangeStatementState(moved, admin).ToStatus(11).SetResponse(new byte[] { 7 }, "answer.xml").Send()
                .AddOneFile("scan.pdf", new byte[] { 8 })));
            var response = Db.GetClaimResponse(id);
            Assert.Equal(new byte[] { 7 }, response.Data);
            // The stored hash is 16 bytes long, the size of an MD5 digest.
            Assert.Equal(16, response.Md5.Length);
            Assert.Equal(1, response.Status);
            Assert.Equal(new byte[] { 8 }, Db.GetClaimBody(id).FileContents);

            Db.ClaimDelivered(admin, id, new ClaimDelivereInfoData { Type = "mail", ErrorCode = "0", ErrorMessage = "" });
            // ClaimDelivered moves the entry's SENDED value to 2.
            Assert.Equal(2, Db.Conn.ExecuteScalar<int>("SELECT SENDED FROM CLAIM_ENTRY"));

            // Deletion removes the list row but leaves one CLAIM_STATUS row; deleting the same id
            // again throws instead of returning false.
            Assert.True(Db.DeleteClaim(admin, id));
            Assert.Equal(0, Count("CLAIM_LIST"));
            Assert.Equal(1, Count("CLAIM_STATUS"));
            Assert.ThrowsAny<Exception>(() => Db.DeleteClaim(admin, id));
        }

        [DbFact]
        public void ClaimWithoutTypeIsRefused()
        {
            var list = Package("087-005-000001", "11223344595");
            list.ClaimType = "";
            // An empty ClaimType makes InsertZip throw ApplicationException before any list row is
            // written.
            Assert.Throws<ApplicationException>(() => Db.InsertZip(Admin(), list));
            Assert.Equal(0, Count("CLAIM_LIST"));
        }

        [DbFact]
        public void RegistryIsStoredWithItemsAndDeleted()
        {
            var admin = Admin();
            var registry = new RegistryListData { FileName = "087-005.dbf", Org = "087-005-000001", DBF = new byte[] { 1, 2 }, MD5bytes = new byte[] { 3 } };
            var id = Db.InsertZip(admin, registry);
            registry.Items = new List<RegistryItemData>
            {
                new RegistryItemData
                {
                    FAM = "Иванов", IM = "Иван", BIRTHDAY = new DateTime(1960, 5, 12), SNILS = "11223344595", A_INDEX = "101000.00",
                    A_REGION = "87", A_RAYON = "5", DEL = "1", DATA_PENS = new DateTime(2022, 5, 12)
                }
            };
            // The same items are stored twice, and LIST_ENTRY then holds two rows, so a repeated
            // update appends rather than replaces.
            Assert.True(Db.UpdateZip(admin, id, registry));
            Assert.True(Db.UpdateZip(admin, id, registry));

            Assert.Equal(2, Count("LIST_ENTRY"));
            // The index text 101000.00 is stored as the integer 101000.
            Assert.Equal(101000, Db.Conn.ExecuteScalar<int>("SELECT A_INDEX FROM LIST_ENTRY LIMIT 1"));
            Assert.Equal(new byte[] { 1, 2 }, Db.GetRegistryZip(id).Zip);
            Assert.True(Db.DeleteRegistry(admin, id));
            Assert.Equal(0, Count("LIST_ENTRY"));
            // Four DBF history rows, matching the insert, the two updates and the delete made on
            // this registry.
            Assert.Equal(4, Count("LIST_DBF_HISTORY"));
            Assert.ThrowsAny<Exception>(() => Db.DeleteRegistry(admin, id));
        }
    }
}
