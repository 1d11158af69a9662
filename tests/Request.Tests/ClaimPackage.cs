/*
 * Builds the sample claim that the serializer tests load and save: the request XML, the package
 * entries that go with it, and a zip of those entries. Name and the claim date in the XML use
 * today's date, so they are rebuilt on each call. Files keys every entry by folder plus file name,
 * so the image names listed in the XML match the entry names. Xml accepts a transform on its text,
 * which tests use to remove or break single elements.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UniversalQuery.Framework;

namespace Request.Tests
{
    /// <summary>
    /// The test claim: a request XML for Иванов Иван (SNILS 112-233-445 95, office 087-001) with two scans, the passport in two images.
    /// </summary>
    internal static class ClaimPackage
    {
        /// <summary>
        /// Every image entry gets this same array, and a test can add an extra entry with it.
        /// </summary>
        public static readonly byte[] Scan = Encoding.ASCII.GetBytes("AT&TFORM\0\0\0\0DJVUINFO\0\0\0\0");

        public static string Name
        {
            // Built from today's date on each read; the tests compare it with the name the
            // serializer gives a loaded model.
            get { return "PFR-Pen-Dat-" + DateTime.Today.ToString("dd_MM_yyyy") + "-ORG-087-001-000001-Reg-087-Rai-001-Snils-112-233-445-95"; }
        }

        public static string Xml(Func<string, string> change = null)
        {
            // A template filled twice by string.Format, once with Birth and once with
            // PermanentResidence, so both addresses carry the same country, input type, region and
            // city.
            var address = "<Country_Claimer_{0}>Российская Федерация</Country_Claimer_{0}><TypeEnterAddress_Claimer_{0}>2</TypeEnterAddress_Claimer_{0}>" +
                          "<RegionName_Claimer_{0}>Москва</RegionName_Claimer_{0}><CityName_Claimer_{0}>Москва</CityName_Claimer_{0}>";
            var xml = "<Request><ClaimMethod>Заявление о назначении пенсии</ClaimMethod><ClaimDate>" + DateTime.Today.ToString("dd.MM.yyyy") + "</ClaimDate>" +
                      "<ORGCOD>087-001-000001</ORGCOD><DPTCOD>87</DPTCOD><TDPTCOD>001</TDPTCOD><NameDPT>Район Арбат</NameDPT>" +
                      "<ClaimType>Сам</ClaimType><Citizenship_Claimer_Type>0</Citizenship_Claimer_Type><Citizenship_Claimer_First>Российская Федерация</Citizenship_Claimer_First>" +
                      "<NameLast_Claimer_Main>Иванов</NameLast_Claimer_Main><NameFirst_Claimer_Main>Иван</NameFirst_Claimer_Main><Gender_Claimer_Main>М</Gender_Claimer_Main>" +
                      "<BirthDate_Claimer_Main>01.01.1960</BirthDate_Claimer_Main><RetirementDate_Claimer_Main>01.01.2020</RetirementDate_Claimer_Main>" +
                      "<SNILS_Claimer_Notexists>0</SNILS_Claimer_Notexists><SNILS_Claimer_Main>112-233-445 95</SNILS_Claimer_Main>" +
                      string.Format(address, "Birth") + string.Format(address, "PermanentResidence") +
                      "<StreetName_Claimer_PermanentResidence>Тверская</StreetName_Claimer_PermanentResidence><HouseName_Claimer_PermanentResidence>1</HouseName_Claimer_PermanentResidence>" +
                      "<PostIndex_Claimer_PermanentResidence>125009</PostIndex_Claimer_PermanentResidence>" +
                      "<DocumentName_Claimer_Identification>Паспорт РФ</DocumentName_Claimer_Identification><Dependents_Claimer_Status>Нет</Dependents_Claimer_Status>" +
                      "<Type_Statement_Of_Delivery>0</Type_Statement_Of_Delivery>" +
                      "<LinkToDocuments><LinkToDocument><Name>Паспорт</Name><Images><File><Name>Паспорт-1.djvu</Name></File><File><Name>Паспорт-2.djvu</Name></File></Images></LinkToDocument>" +
                      "<LinkToDocument><Name>Страховое свидетельство</Name><Images><File><Name>СтраховоеСвидетельство-1.djvu</Name></File></Images></LinkToDocument></LinkToDocuments>" +
                      "</Request>";
            // The transform receives the whole XML text, so tests change it by plain string
            // replacement.
            return change == null ? xml : change(xml);
        }

        /// <summary>
        /// Entries under the SNILS folder, as a transport package holds them.
        /// </summary>
        public static Dictionary<string, byte[]> Files(string xml = null, string folder = "112-233-445-95\\")
        {
            // The default folder is the SNILS with dashes plus a trailing backslash, and an empty
            // folder puts the entries at the root. The XML entry is Name plus .xml.
            return new Dictionary<string, byte[]>
            {
                { folder + Name + ".xml", Encoding.UTF8.GetBytes(xml ?? Xml()) },
                { folder + "Паспорт-1.djvu", Scan },
                { folder + "Паспорт-2.djvu", Scan },
                { folder + "СтраховоеСвидетельство-1.djvu", Scan },
            };
        }

        public static MemoryStream Zip(Dictionary<string, byte[]> files)
        {
            // ToZip writes into this stream, and its bytes are then copied into a new MemoryStream
            // positioned at zero, ready for reading.
            var zip = new MemoryStream();
            zip.ToZip(files);
            return new MemoryStream(zip.ToArray());
        }
    }
}
