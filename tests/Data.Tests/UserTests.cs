/*
 * Covers user records in storage: adding, storing, lookup by login, the admin list, the division
 * tree that limits which users and divisions a user sees, access rights per claim type, and role
 * checks through IPrincipal. Each test first creates an admin with Admin(), and the other users
 * are added by that admin.
 */
using System.Linq;
using System.Security.Principal;
using UniversalQuery.Data.Entities;
using Xunit;

namespace Data.Tests
{
    public class UserTests : Storage
    {
        [DbFact]
        public void UsersAreAddedStoredAndFound()
        {
            var admin = Admin();
            // The padded login is stored trimmed and upper-cased, and the same padded text still
            // finds it.
            var user = User(" ivanov ", 111000000);
            var id = Db.Add(admin, user);

            Assert.True(id > admin.ID);
            // Two history rows: one for the admin and one for this user.
            Assert.Equal(2, Count("SYSUSER_HISTORY"));
            Assert.Equal("IVANOV", Db.GetUser(id).Login);
            Assert.Equal(id, Db.GetUserByLogin(" ivanov ").ID);
            Assert.Null(Db.GetUserByLogin("nobody"));

            user.Position = "Начальник";
            // An unknown division is accepted by Store and reported through IsObsoleteDivision on
            // read.
            user.Division = 999999999;
            Assert.True(Db.Store(admin, user));
            var stored = Db.GetUser(id);
            Assert.Equal("Начальник", stored.Position);
            Assert.True(stored.IsObsoleteDivision);
            Assert.Equal(3, Count("SYSUSER_HISTORY"));

            // A disabled admin is left out of GetAdmins.
            var disabled = User("disabled", 100000000, true);
            disabled.Disabled = true;
            Db.Add(admin, disabled);
            Assert.Equal(new[] { "ADMIN" }, Db.GetAdmins().Select(u => u.Login));
        }

        [DbFact]
        public void UserListFollowsTheDivisionTree()
        {
            var admin = Admin();
            Db.Add(admin, User("head", 110000000));
            Db.Add(admin, User("clerk", 111000000));
            Db.Add(admin, User("other", 120000000));
            var head = Db.GetUserByLogin("head");

            // The head at 110000000 sees itself and the clerk at 111000000, but not the user at
            // 120000000.
            Assert.Equal(new[] { "HEAD", "CLERK" }, Db.GetManyUsers(head).Select(u => u.Login));
            Assert.Equal(new[] { "OTHER" }, Db.GetManyUsers(admin, false, 120000000).Select(u => u.Login));
            // A null division lets the admin list all four users.
            Assert.Equal(4, Db.GetManyUsers(admin, null).Length);
            Assert.Equal(new[] { 110000000, 111000000 }, Db.GetDivisions(head).Select(d => d.Code));
            Assert.Equal(4, Db.GetDivisions(admin).Length);
        }

        [DbFact]
        public void AccessRightsAreStoredAndRead()
        {
            var admin = Admin();
            var id = Db.Add(admin, User("clerk", 111000000));

            var access = Db.GetAccess(id);
            // One entry per claim type, each tagged with the user's id. A new user starts with
            // none available and the admin with all, while an unknown id yields entries whose ID
            // is 0.
            Assert.Equal(new[] { "01", "02", "01" }, access.Select(a => a.CodeType));
            Assert.All(access, a => Assert.Equal(id, a.ID));
            Assert.All(access, a => Assert.Equal(0, a.Available));
            Assert.All(Db.GetAccess(admin.ID), a => Assert.Equal(1, a.Available));
            Assert.All(Db.GetAccess(12345), a => Assert.Equal(0, a.ID));

            access[1].Available = 1;
            Assert.True(Db.Store(admin, id, access));
            Assert.Equal(new[] { 0, 1, 0 }, Db.GetAccess(id).Select(a => a.Available));

            // A comma list of roles asks for any one of them.
            IPrincipal clerk = new SysUserData { IsEmployee = true };
            // IsEmployee alone satisfies claim but neither leader nor team_lead.
            Assert.True(clerk.IsInRole("leader,claim"));
            Assert.False(clerk.IsInRole("leader,team_lead"));
        }
    }
}
