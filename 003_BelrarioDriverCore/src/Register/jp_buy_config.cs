/*
 * Loads a single cached jp_buy_config from jp_buy.xml. It first tries the bare file name, resolved
 * against the current working directory, and then the copy under About.GetProductPath().
 * GetInstance fills Country and BuyUrlID from matching XML elements, and GetQueryString turns
 * BuyUrlID into a buy_url_id query parameter.
 */
using System;
using System.Text;
using System.Xml;
using Belrario.Driver.Core.Domain;
using System.IO;

namespace Belrario.Driver.Core.Register
{
    public class jp_buy_config
    {
        private const string file_name = "jp_buy.xml";
        private static jp_buy_config _JpBuyConfig;
        public string Country;
        public string BuyUrlID;

        private jp_buy_config()
        {
        }

        public string GetQueryString()
        {
            StringBuilder url = new StringBuilder();
            url.AppendFormat("buy_url_id={0}", BuyUrlID);


            return url.ToString();
        }

        public static jp_buy_config GetInstance()
        {
            string file_path;
            string local_path = Path.Combine(About.GetProductPath(), file_name);

            // A loaded instance is reused. A null result from a missing file or a failed parse is
            // not cached, so each later call looks for the file again.
            if (_JpBuyConfig != null) return _JpBuyConfig;

            if (File.Exists(file_name))
                file_path = file_name;
            else if (File.Exists(local_path))
                file_path = local_path;
            else
                return _JpBuyConfig;
            try
            {
                _JpBuyConfig = new jp_buy_config();
                using (XmlReader reader = XmlReader.Create(file_path))
                {
                    while (reader.Read())
                    {
                        string tag = reader.Name;
                        switch (tag)
                        {
                            // Each element named Country or BuyUrlID sets its field to the
                            // element's text, and a later element with the same name overwrites
                            // the earlier value.
                            case "Country":
                                _JpBuyConfig.Country = reader.ReadString();
                                break;
                            case "BuyUrlID":
                                _JpBuyConfig.BuyUrlID = reader.ReadString();
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any read or parse failure discards the partly filled instance, so callers get
                // null rather than half a config.
                _JpBuyConfig = null;
            }
            return _JpBuyConfig;
        }
    }
}
