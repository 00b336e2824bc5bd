/*
 * Checks that PermissionManager grants a permission only through the role mapped to a resource in
 * a given organization. When the server data does not list a permission, the manager falls back to
 * that permission's registered default. The manager is built over a fresh SQLite storage,
 * initialized, and given the test permission types before any server data is set. The
 * PermissionsChanged event is counted across the three updates that follow.
 */
using System;
using System.Threading.Tasks;
using SharedCore.ResourcePermissions.Manager;
using SharedCore.ResourcePermissions.Model;
using Xunit;

namespace DalviDexPI.Tests.SharedCore
{
    /// <summary>
    /// The test permission types, found by ResourcePermission.GetAll through these static fields;
    /// the third argument is the default used when the server does not list the type.
    /// </summary>
    public class TestPermissionType : ResourcePermission
    {
        public TestPermissionType(Guid id, string name, bool defaultState) : base(id, name, defaultState) { }

        public static TestPermissionType Locksmith = new TestPermissionType(Guid.Parse("b3af4c7c-c4ba-4a28-92e8-a4b300e9c40f"), "Locksmith", false);
        public static TestPermissionType KeyManagement = new TestPermissionType(Guid.Parse("148a5a1f-4cf2-4a13-a2cd-a6fe010201d6"), "KeyManagement", true);
    }

    [Collection(SQLiteCollection.Name)]
    public class PermissionManagerTests
    {
        [Fact]
        public async Task PermissionIsGrantedByTheRoleOfTheResourceInTheOrganization()
        {
            var permissions = new PermissionManager(await TestStorage.Create());
            await permissions.Initialize();
            // Registration comes before SetPermissions, so the server entries can be matched to
            // known types.
            foreach (var permission in ResourcePermission.GetAll<TestPermissionType>())
            {
                await permissions.RegisterPermission(permission);
            }

            var changes = 0;
            // The handler is attached after registration, so only the server updates below add to
            // the count.
            permissions.PermissionsChanged += (s, e) => changes++;

            // The server lists the locksmith permission (upper-case id, default off) and a role that grants it.
            var serverLocksmithId = TestPermissionType.Locksmith.ObjectId.ToUpperInvariant();
            await permissions.SetPermissions(
                new ResourcePermissionCollection { new ResourcePermission { ObjectId = serverLocksmithId, Id = TestPermissionType.Locksmith.Id } },
                new RoleTypeCollection { new RoleType { ObjectId = "role-locksmith", Name = "Locksmith" } },
                new RoleTypePermissionMappingCollection { new RoleTypePermissionMapping { RoleTypeId = "role-locksmith", PermissionId = serverLocksmithId } });
            // One resource holds the locksmith role in one organization and a role with no
            // permission mappings in the other.
            await permissions.SetResourceRoleTypeMappings(new ResourceOrganizationRoleTypeMappingCollection
            {
                new ResourceOrganizationRoleTypeMapping { ResourceId = "anna", OrganizationId = "north", RoleTypeId = "role-locksmith" },
                new ResourceOrganizationRoleTypeMapping { ResourceId = "anna", OrganizationId = "south", RoleTypeId = "role-carer" }
            });

            Assert.True(await permissions.HasPermission(TestPermissionType.Locksmith, "anna", "north"));
            // The resource has a role in this organization, but that role grants nothing, so the
            // answer is false.
            Assert.False(await permissions.HasPermission(TestPermissionType.Locksmith, "anna", "south"));
            // A resource with no role mapping gets no server-listed permission, whatever
            // organization is asked.
            Assert.False(await permissions.HasPermission(TestPermissionType.Locksmith, "bert", "north"));
            // Not known to the server: the registered default applies.
            Assert.True(await permissions.HasPermission(TestPermissionType.KeyManagement, "bert", "north"));

            // Replaces the role of that one resource and organization pair, which withdraws the
            // permission that the old role granted.
            await permissions.UpdateResourceRoleTypeMappings("anna", "north", "role-carer");
            Assert.False(await permissions.HasPermission(TestPermissionType.Locksmith, "anna", "north"));
            // One change each for SetPermissions, SetResourceRoleTypeMappings and
            // UpdateResourceRoleTypeMappings.
            Assert.Equal(3, changes);
        }
    }
}
