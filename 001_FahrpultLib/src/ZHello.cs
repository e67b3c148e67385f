/*
 * Builds a message from a client type, name and version, written as four numbered attributes into
 * a memory stream. The stream is built only on the first explicit cast to Stream, and later casts
 * return that same instance. The object owns the stream and disposes it along with itself.
 */
using SovomaLib;
using System.IO;

namespace FahrpultLib
{
    public sealed class ZHello : Disposable
    {
        private readonly ZClientType _clientType;
        private readonly string _clientName;
        private readonly string _clientVersion;

        private MemoryStream _stream;

        public ZClientType ClientType { get { return _clientType; } }
        public string ClientName { get { return _clientName; } }
        public string ClientVersion { get { return _clientVersion; } }

        /// <summary>
        /// Defaults the client type to Fahrpult.
        /// </summary>
        public ZHello(string clientString, string clientVersion) :
            this(ZClientType.Fahrpult, clientString, clientVersion)
        {}

        public ZHello(ZClientType clientType, string clientName, string clientVersion)
        {
            _clientType = clientType;
            _clientName = clientName;
            _clientVersion = clientVersion;
        }

        /// <summary>
        /// Casting a null ZHello throws when Assemble is called.
        /// </summary>
        public static explicit operator Stream(ZHello h)
        {
            h.Assemble();
            return h._stream;
        }

        private void Assemble()
        {
            // Builds the stream only once, and the readonly fields keep the cached bytes current.
            if (_stream == null)
            {
                _stream = new MemoryStream();
                // Attribute 1 is a fixed short value, written before the type, name and version.
                _stream.WriteAttribute(0x0001, (short)0x0002);
                _stream.WriteAttribute(0x0002, (short)_clientType);
                _stream.WriteAttribute(0x0003, _clientName);
                _stream.WriteAttribute(0x0004, _clientVersion);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Disposable.Dispose(ref _stream);
            }
        }
    }
}
