/*
 * Runs the MetroCluster and SnapMirror validators against the controllers set up by
 * Controllers.Configure, inside a ClusterState scope. Each Validate call returns a list of
 * messages, where an empty list means the input passed. The tests compare exact messages or
 * distinctive fragments to pin down which check fired. Each further check is triggered by changing
 * the returned OcsrConfig in place between calls.
 */
using System.Linq;
using ValriVik.ClusterResource.Config;
using ValriVik.ClusterResource.MetroCluster;
using ValriVik.ClusterResource.SnapMirror;
using Xunit;

namespace ValriVik.ClusterResource.Tests
{
    public class ValidatorTests
    {
        [Fact]
        public void MetroClusterValidatorChecksThePrimaryAndItsPartner()
        {
            using (new ClusterState())
            {
                Controllers.Reset();
                OcsrConfig config = Controllers.Configure();
                var validator = new MetroClusterValidator();
                Assert.Empty(validator.Validate("filer-a"));
                Assert.Equal(new[] { "Controller nothere is not defined" }, validator.Validate("nothere"));

                // Only filer-b's user changes while filer-a is validated, so the single message
                // shows that the partner's credentials and capabilities are checked too.
                config.GetController("filer-b").User = "limited";
                Assert.Contains("lacks the capabilities api-system-get-info", validator.Validate("filer-a").Single());

                // The upper-case name still counts as the controller itself, so partner names are
                // compared without regard to case.
                config.GetController("filer-a").Partner = "FILER-A";
                Assert.Equal(new[] { "Controller filer-a cannot have itself assigned as the partner" }, validator.Validate("filer-a"));
                config.GetController("filer-a").Partner = "ghost";
                Assert.Equal(new[] { "Controller ghost is not defined" }, validator.Validate("filer-a"));
                config.GetController("filer-a").Partner = "";
                Assert.Equal(new[] { "MetroCluster partner controller is not specified" }, validator.Validate("filer-a"));
            }
        }

        [Fact]
        public void SnapMirrorValidatorChecksPathsMirrorAndSites()
        {
            using (new ClusterState())
            {
                Controllers.Reset();
                OcsrConfig config = Controllers.Configure();
                var validator = new SnapMirrorValidator();
                Assert.Empty(validator.Validate("filer-a:smvol", "filer-b:smvol_mirror", "0 * * *"));

                Assert.Contains("not a storage path", validator.Validate("filer-a", "filer-b:smvol_mirror", "0 * * *").Single());
                Assert.Contains("not recognized as a valid SnapMirror schedule", validator.Validate("filer-a:smvol", "filer-b:smvol_mirror", "hourly").Single());
                Assert.Equal(new[] { "Controller filer-x is not defined" }, validator.Validate("filer-x:smvol", "filer-b:smvol_mirror", "0 * * *"));
                // A missing destination volume gives both messages in this order: a failed volume
                // lookup does not stop the mirror check.
                Assert.Equal(new[] { "Volume filer-b:nothere does not exist", "No mirror exists between filer-a:smvol and filer-b:nothere" },
                    validator.Validate("filer-a:smvol", "filer-b:nothere", "0 * * *"));
                // "sync" passes the schedule check but is refused for this pair, which sits at
                // different sites yet forms an HA pair.
                Assert.Equal(new[] { "Sync & Semi-Sync SnapMirror are not allowed between HA partners" },
                    validator.Validate("filer-a:smvol", "filer-b:smvol_mirror", "sync"));

                // With filer-b moved to site A, both ends share one site, and that check alone is
                // reported.
                config.MoveControllerToSite("filer-b", "A");
                Assert.Equal(new[] { "Controller filer-a and filer-b are both defined at the same site A" },
                    validator.Validate("filer-a:smvol", "filer-b:smvol_mirror", "0 * * *"));
            }
        }
    }
}
