/*
 * Supplies the Chat product's branding values, including brand, product name, version, contact
 * data, description and icon, and links them to FenreRaChat through AppType. A lazily created
 * shared instance is offered through Instance, though the public constructor also allows separate
 * instances.
 */
using System;
using Ozeki.Common;

namespace Ozeki
{
    public class FenreRaLabeling_ChatClient : FenreRaLabeling
    {
        private static FenreRaLabeling_ChatClient _instance;
        /// <summary>
        /// Cache for Version; null until the first read.
        /// </summary>
        private string _version;
        public override string BrandName { get { return "OZEKI"; } }
        public override string ProductName { get { return "Chat"; } }
        public override Type AppType {  get {  return typeof(FenreRaChat);} }

        public override string Version
        {
            get
            {
                // The version string is built once with ToString(3) and then reused, so later
                // changes to MasterVersion are not reflected.
                if (null != _version)
                    return _version;
                _version = OzFeatureMyComputer.MasterVersion.ToString(3);
                return _version;
            }
        }

        public override string Website { get { return "www.ozeki.example"; } }
        public override string Email { get { return "info@evdano.example"; } }

        public override string ProductDescription
        {
            get
            {
                return "Ozeki Chat is a proper chat application that allows you to chat with people, apps and devices. It is an on-premises system designed to give you global reach.";
            }
        }

        public override string Icon { get { return "FenreRaIM_desktop.svg"; } }

        /// <summary>
        /// Same double-checked locking as FenreRaChat.Instance, using _sync.
        /// </summary>
        public static FenreRaLabeling_ChatClient Instance
        {
            get
            {
                if (null == _instance)
                {
                    lock (_sync)
                    {
                        if (null == _instance)
                        {
                            _instance = new FenreRaLabeling_ChatClient();
                        }
                    }
                }
                return _instance;
            }
        }

        public FenreRaLabeling_ChatClient()
        {
        }

        #region Thread sync

        private static readonly object _sync = new object();

        #endregion Thread sync
    }
}
