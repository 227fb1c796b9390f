using System.Collections.Generic;
using CircuitGame.OtherScreens;
using Xunit;

namespace CircuitGame.Tests
{
    public class NetworkMessageTests
    {
        // The host's player list, as PlayersScreenNetworked sends it and a client reads it back;
        // a payload of a type no message carries is not built.
        [Fact]
        public void APayloadOfAMessageTypeIsReadBackAndAnyOtherTypeIsRefused()
        {
            List<byte> players = new List<byte> { 0, 2, 3 };
            object read = NetworkingClientServerConfigurationScreen.DeSerializeToObject(NetworkingClientServerConfigurationScreen.SerializeObject(players));
            Assert.Equal(players, Assert.IsType<List<byte>>(read));

            Dictionary<string, int> other = new Dictionary<string, int> { { "a", 1 } };
            Assert.Null(NetworkingClientServerConfigurationScreen.DeSerializeToObject(NetworkingClientServerConfigurationScreen.SerializeObject(other)));
        }
    }
}
