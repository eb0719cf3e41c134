using System;
using System.Linq;
using Common.Licensing.Cryptography;
using Common.Licensing.LicenseStructures;
using Common.Licensing.Sources.Registry;
using Xunit;

namespace Security.Tests.Licensing
{
    public class LicenseEncodingTests
    {
        private static byte[] Bytes(int length)
        {
            // 37 is odd, so up to 256 bytes come out all distinct. A permutation that moves bits
            // therefore cannot leave the data unchanged by chance.
            return Enumerable.Range(0, length).Select(i => (byte)(i * 37 + 11)).ToArray();
        }

        [Fact]
        public void ComputerIdAndDeactivationPermutationsAreEachOthersInverse()
        {
            // 13 bytes make 104 bits.
            var challenge = Bytes(13);
            var permuted = CryptoUtils.PermuteData(challenge, RegistrySourceConsts.COMPUTER_ID_BIT_PERMUTATION);
            Assert.NotEqual(challenge, permuted);
            Assert.Equal(challenge, CryptoUtils.PermuteData(permuted, RegistrySourceConsts.COMPUTER_ID_REVERSE_BIT_PERMUTATION));

            var reply = Bytes(224);
            var permutedReply = V4Licensing.PermuteDeactivationBytes(reply);
            Assert.NotEqual(reply, permutedReply);
            Assert.Equal(reply, V4Licensing.PermuteBackDeactivationBytes(permutedReply));
        }

        [Fact]
        public void Base32AndNetbiosNamesRoundTrip()
        {
            var challenge = Bytes(13);
            var text = Base32.Encode(challenge);
            // 104 bits at 5 bits per character is 20.8, so 21 characters.
            Assert.Equal(21, text.Length);
            // Decoding accepts lower case.
            Assert.Equal(challenge, Base32.Decode(text.ToLowerInvariant()));
            Assert.Throws<Base32.Base32Exception>(() => Base32.Decode("AB=CDEFG"));

            // Eight characters fit in six bytes: 48 bits, six per character.
            Assert.Equal(6, NetbiosEncoder.Encode("my-pc_01").Length);
            Assert.Equal("MY-PC_01", NetbiosEncoder.Decode(NetbiosEncoder.Encode("my-pc_01")));
            // Lower case is raised, and the space and '#' are dropped.
            Assert.Equal("MYPC01", NetbiosEncoder.Decode(NetbiosEncoder.Encode("my pc#01")));
        }
    }
}
