/*
 * Plays the downloading peer of an NMDC client-to-client transfer. A second hub user sends
 * $ConnectToMe for the tested nick, and the client connects out to the Peer's listener. The test
 * then trades the handshake, file requests and raw file bytes with it. Peer reads commands up to
 * each "|" and data by count, so the test must know when text comes and when bytes do.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using QUARATRO.GUI;
using QUARATRO.HubConnection;
using QUARATRO.Settings;
using Xunit;

namespace QUARATRO.Tests
{
    public class UploadTests
    {
        // NMDC text is the ANSI code page, windows-1252 under the Latin-1 locale.
        static readonly Encoding Ansi = Encoding.Default;

        public UploadTests()
        {
            Env.Start();
        }

        /// <summary>
        /// The downloading side of a transfer, as another client is: it listens, takes the
        /// client's connection and speaks NMDC.
        /// </summary>
        class Peer : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system pick a free port, which Port reads back once the listener has
            /// started.
            /// </summary>
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            NetworkStream stream;
            public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

            public Peer() { listener.Start(); }

            /// <summary>
            /// The client reads the hub on the window's thread, so messages keep flowing meanwhile.
            /// </summary>
            public void Accept()
            {
                var accept = listener.AcceptTcpClientAsync();
                Assert.True(Env.Wait(() => accept.IsCompleted));
                TcpClient client = accept.Result;
                // A read that waits longer than this fails instead of hanging the test.
                client.ReceiveTimeout = 10000;
                stream = client.GetStream();
            }

            public void Send(string text)
            {
                byte[] data = Ansi.GetBytes(text);
                stream.Write(data, 0, data.Length);
            }

            /// <summary>
            /// Reads the bytes up to the next "|", drops the "|", and decodes the rest as ANSI.
            /// Returns null when the client closes the stream first.
            /// </summary>
            public string Command()
            {
                MemoryStream command = new MemoryStream();
                int b;
                while ((b = stream.ReadByte()) != '|')
                {
                    if (b == -1)
                        return null;
                    command.WriteByte((byte)b);
                }
                return Ansi.GetString(command.ToArray());
            }

            /// <summary>
            /// Read may return fewer bytes than asked for, so it loops until count bytes are in.
            /// </summary>
            public byte[] Bytes(int count)
            {
                byte[] data = new byte[count];
                int read = 0;
                while (read < count)
                    read += stream.Read(data, read, count - read);
                return data;
            }

            public void Dispose() { listener.Stop(); }
        }

        [Fact]
        public void ConnectToMeServesSharedFiles()
        {
            string shared = Path.Combine(Env.Folder, "share");
            Directory.CreateDirectory(Path.Combine(shared, "music"));
            byte[] content = new byte[300];
            // The bytes run from 255 down to 0 and wrap: content[0] is 255, content[255] is 0,
            // content[256] is 255 again and content[299] is 212, so a wrong offset shows.
            for (int i = 0; i < content.Length; i++)
                content[i] = (byte)(255 - i % 256);
            File.WriteAllBytes(Path.Combine(shared, "music", "all bytes.bin"), content);
            // A file just outside the share, for the requests that climb out with "..".
            File.WriteAllText(Path.Combine(Env.Folder, "secret.txt"), "not shared");
            Setting.set(Setting.SETTINGS.GENERAL, "Shared Folder", shared);
            try
            {
                using (Server server = Server.Nmdc())
                using (Peer peer = new Peer())
                {
                    GUI_Hub quinn = Env.Open(Env.Favorite(server.Port, "quinn", 0));
                    GUI_Hub other = Env.Open(Env.Favorite(server.Port, "rosa", 0));
                    Assert.True(Env.Wait(() => Env.Row(quinn, "rosa") != null && Env.Row(other, "quinn") != null));

                    // rosa asks, through the hub, that quinn connect to the peer's listener.
                    other.sendRaw("$ConnectToMe quinn 127.0.0.1:" + peer.Port + "|");
                    peer.Accept();
                    Assert.Equal("$MyNick quinn", peer.Command());
                    string lockCommand = peer.Command();
                    Assert.StartsWith("$Lock ", lockCommand);
                    // The peer answers the whole handshake in one write, ending with the key
                    // computed from quinn's lock.
                    peer.Send("$MyNick rosa|$Lock SOMEPEERLOCK1234 Pk=peer|$Supports XmlBZList |$Direction Download 4242|" + NMDC_recieveprotocol.Lock(lockCommand));
                    Assert.StartsWith("$Supports ", peer.Command());
                    Assert.StartsWith("$Direction Upload ", peer.Command());
                    // Command drops the final "|", so it is added back before comparing with the
                    // key Lock computes from the peer's own lock.
                    Assert.Equal(NMDC_recieveprotocol.Lock("$Lock SOMEPEERLOCK1234 Pk=peer"), peer.Command() + "|");

                    // $Get names the file with backslashes and asks from $1. The client gives the
                    // length and waits for $Send before sending the 300 bytes.
                    peer.Send("$Get music\\all bytes.bin$1|");
                    Assert.Equal("$FileLength 300", peer.Command());
                    peer.Send("$Send|");
                    Assert.Equal(content, peer.Bytes(300));

                    // $UGetBlock takes a start, a length and a forward-slash path, so 250 20
                    // yields bytes 250 to 269.
                    peer.Send("$UGetBlock 250 20 music/all bytes.bin|");
                    Assert.Equal("$Sending 20", peer.Command());
                    Assert.Equal(new ArraySegment<byte>(content, 250, 20), peer.Bytes(20));

                    // To the end of the file: its last 50 bytes and nothing after them.
                    peer.Send("$UGetBlock 250 -1 music/all bytes.bin|");
                    // 300 - 250 gives the 50 announced.
                    Assert.Equal("$Sending 50", peer.Command());
                    Assert.Equal(new ArraySegment<byte>(content, 250, 50), peer.Bytes(50));

                    peer.Send("$Get music\\missing.bin$1|");
                    Assert.Equal("$Error File Not Available", peer.Command());
                    // Both request forms are refused for a path above the shared folder: $Get with
                    // $Error and $UGetBlock with $Failed.
                    peer.Send("$Get ..\\secret.txt$1|");
                    Assert.Equal("$Error File Not Available", peer.Command());
                    peer.Send("$UGetBlock 0 -1 ../secret.txt|");
                    Assert.Equal("$Failed File Not Available", peer.Command());
                    quinn.Close();
                    other.Close();
                }
            }
            finally
            {
                // The share path is global, so it is cleared even if an assertion fails.
                Setting.set(Setting.SETTINGS.GENERAL, "Shared Folder", "");
            }
        }

        [Fact]
        public void AWrongKeyEndsTheTransfer()
        {
            using (Server server = Server.Nmdc())
            using (Peer peer = new Peer())
            {
                GUI_Hub sam = Env.Open(Env.Favorite(server.Port, "sam", 0));
                GUI_Hub other = Env.Open(Env.Favorite(server.Port, "tess", 0));
                Assert.True(Env.Wait(() => Env.Row(sam, "tess") != null && Env.Row(other, "sam") != null));
                other.sendRaw("$ConnectToMe sam 127.0.0.1:" + peer.Port + "|");
                peer.Accept();
                // Skips the $MyNick and $Lock the client opens with.
                peer.Command();
                peer.Command();
                peer.Send("$MyNick tess|$Lock SOMEPEERLOCK1234 Pk=peer|$Key wrong|");
                // Reads until the client closes the connection. If it never did, the receive
                // timeout would fail the test.
                while (peer.Command() != null) { }
                sam.Close();
                other.Close();
            }
        }
    }
}
