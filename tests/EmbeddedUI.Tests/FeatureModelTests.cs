/*
 * Checks the group logic of the Feature tree and the totals of FeatureModel on hand-built
 * features, without XML. A group's action mirrors its children's when they all agree and becomes
 * indeterminate when they differ. Setting a group's action pushes it to every child. AddAscending
 * keeps the children sorted by name, so "A" ends up ahead of "b" although it was added second.
 */
using EmbeddedUI.Models;

namespace EmbeddedUI.Tests
{
    public class FeatureModelTests
    {
        [Fact]
        public void GroupActionFollowsChildrenAndSetsThem()
        {
            var group = new Feature("Group", InstallType.eSkip);
            group.Children.AddAscending(new Feature("b", "1.0", "2.0", false, 1, InstallType.eUpdate));
            group.Children.AddAscending(new Feature("A", "", "1.0", false, 0, InstallType.eUpdate));
            group.Initialize();

            Assert.Equal(new[] { "A", "b" }, System.Linq.Enumerable.Select(group.Children, f => f.ProductName));
            Assert.Equal(InstallType.eUpdate, group.InstallAction);
            // Initialize takes the children's common action as the group's starting value, so the
            // group does not count as modified.
            Assert.False(group.IsInstallActionModified);

            group.Children[0].InstallAction = InstallType.eSkip;
            // Once the children disagree (skip against update), the group reads indeterminate.
            // Because that differs from its initial value, the group counts as modified.
            Assert.Equal(InstallType.eIndeterminate, group.InstallAction);
            Assert.True(group.IsInstallActionModified);

            group.InstallAction = InstallType.eUninstall;
            Assert.All(group.Children, child => Assert.Equal(InstallType.eUninstall, child.InstallAction));
        }

        [Fact]
        public void TotalsCountLeavesByActionAndSumSizes()
        {
            var group = new Feature("Group", InstallType.eSkip);
            group.Children.AddAscending(new Feature("Install", "", "1.0", false, 0, InstallType.eInstall, 20));
            group.Children.AddAscending(new Feature("Migrate", "", "1.0", false, 1, InstallType.eMigrate, 5));
            var list = new FeatureCollection();
            list.AddAscending(group);
            list.AddAscending(new Feature("Update", "1.0", "2.0", false, 2, InstallType.eUpdate, 15));
            list.AddAscending(new Feature("Remove", "1.0", "1.0", false, 3, InstallType.eUninstall, -10));

            var model = new FeatureModel(list, 100);

            // Only leaves are counted, never the group itself. The install total of 2 counts both
            // the eInstall leaf and the eMigrate leaf.
            Assert.Equal(2, model.GetInstallTotal());
            Assert.Equal(1, model.GetUpdateTotal());
            Assert.Equal(1, model.GetRemoveTotal());
            // 130 = base 100 + 20 + 5 + 15 − 10, so the removal's negative size lowers the total.
            Assert.Equal(130, model.GetRequiredSize());
        }
    }
}
