/*
 * Checks that DataContractSerializer reads a share_names XML list into share_names, which is
 * counted and indexed like a list.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using WDNet;
using Xunit;

namespace Tests
{
    public class ShareNamesTests
    {
        /// <summary>
        /// Deserializes XML text given as a string by encoding it as UTF-8 into a memory stream.
        /// </summary>
        static share_names Read(string xml)
        {
            var serializer = new DataContractSerializer(typeof(share_names));
            // The stream is disposed once ReadObject has built the object.
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
            {
                return (share_names)serializer.ReadObject(stream);
            }
        }

        [Fact]
        public void ReadsEachShareOfTheList()
        {
            share_names shares = Read(
                "<share_names>" +
                "<share><share_name>Public</share_name><usb_handle>usb1</usb_handle></share>" +
                "<share><share_name>Backup</share_name><usb_handle>usb2</usb_handle></share>" +
                "</share_names>");

            // Two share elements give two entries in document order, each keeping its own name and
            // handle.
            Assert.Equal(2, shares.Count);
            Assert.Equal("Public", shares[0].share_name);
            Assert.Equal("usb1", shares[0].usb_handle);
            Assert.Equal("Backup", shares[1].share_name);
            Assert.Equal("usb2", shares[1].usb_handle);
        }
    }
}
