/*
 * Checks each CheckDuplicates lookup once with a value expected to be present and once with one
 * expected to be absent, using a new instance per call, so every result depends only on the rows
 * the database holds.
 */
using Xunit;

namespace DorleLia
{
    /// <summary>
    /// Runs against the SQL Server stand-in loaded with src/DBCalveTix.sql and tests/rows.sql.
    /// </summary>
    public class CheckDuplicatesTests
    {
        [Fact]
        public void ModelExistFindsOnlyStoredNames()
        {
            Assert.True(new CheckDuplicates().modelExist("Corolla"));
            Assert.False(new CheckDuplicates().modelExist("Civic"));
        }

        [Fact]
        public void ManufacturerExistFindsOnlyStoredNames()
        {
            Assert.True(new CheckDuplicates().manufacturerExist("Toyota"));
            Assert.False(new CheckDuplicates().manufacturerExist("Honda"));
        }

        [Fact]
        public void VehicleExistNeedsBothIDsOnOneRow()
        {
            Assert.True(new CheckDuplicates().vehicleExist(1, 1));
            // A result of false for 1 and 2 means a match on just one of the two IDs must not
            // count.
            Assert.False(new CheckDuplicates().vehicleExist(1, 2));
        }

        [Fact]
        public void ClientExistNeedsBothNamesOnOneRow()
        {
            Assert.True(new CheckDuplicates().clientExist("Anna", "Smith"));
            Assert.False(new CheckDuplicates().clientExist("Anna", "Jones"));
        }
    }
}
