/*
 * Maps a pair of integer codes to one row of a fixed, in-memory table of NetworkData entries, each
 * built from two integers, a name string and a region string. The table is a static list filled
 * once by its initializer, and nothing shown adds, removes or reorders rows afterwards. Get is the
 * only way in. It rejects a call if either code is missing, then scans the list from the top and
 * returns the first row whose Mcc and Mnc both equal the given values. Many number pairs repeat
 * across rows with different region strings, so the order of the rows decides which one callers
 * get back.
 */
using System.Collections.Generic;
using System.Linq;

namespace _torveRen.Common.Network
{
    /// <summary>
    /// The class is only a static lookup: it has a private table and one public static method, and
    /// no instance members, so creating an instance gives nothing usable. Every call reads the same
    /// shared list.
    /// </summary>
    public class CellInfo
    {
        /// <summary>
        /// Holds more than a thousand rows, grouped by their last string in blocks separated by
        /// blank lines, with the blocks in roughly alphabetical order. Row order matters because
        /// Get returns the first match. For example, 901 and 5 appear together in many blocks,
        /// first under "Afghanistan", and 302 and 610 appear first under "Canada" and again under
        /// each listed province. For such a pair, any row after the first one can never be
        /// returned. Moving a block or inserting rows above it can therefore change what existing
        /// callers get. Some strings contain non-ASCII letters (for example "España", "Réunion",
        /// "Åland"), so the file's text encoding has to keep them intact.
        /// </summary>
        private static readonly List<NetworkData> list = new List<NetworkData>()
        {
            new NetworkData(250, 2, "Megafon", "Abchazia (Georgia)"),

            new NetworkData(424, 3, "du", "Abu Dhabi (United Arab Emirates)"),
            new NetworkData(424, 2, "Etisalat", "Abu Dhabi (United Arab Emirates)"),

            new NetworkData(412, 1, "AWCC", "Afghanistan"),
            new NetworkData(412, 50, "Etisalat", "Afghanistan"),
            new NetworkData(412, 20, "ROSHAN", "Afghanistan"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Afghanistan"),

            new NetworkData(276, 1, "AMC", "Albania"),
            new NetworkData(276, 3, "Eagle Albania", "Albania"),
            new NetworkData(276, 4, "PLUS", "Albania"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Albania"),
            new NetworkData(276, 2, "Vodafone", "Albania"),

            new NetworkData(234, 55, "Sure", "Alderney (Guernsey)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Alderney (Guernsey)"),

            new NetworkData(603, 2, "Djezzy/ Optimum", "Algeria"),
            new NetworkData(603, 1, "Mobilis", "Algeria"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Algeria"),
            new NetworkData(603, 3, "Wataniya Telecom Algerie", "Algeria"),

            new NetworkData(544, 110, "Bluesky Communications A.S.", "American Samoa"),

            new NetworkData(213, 3, "Mobiland", "Andorra"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Andorra"),

            new NetworkData(631, 4, "Movicel", "Angola"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Angola"),
            new NetworkData(631, 2, "Unitel", "Angola"),

            new NetworkData(365, 840, "C&W", "Anguilla"),
            new NetworkData(338, 50, "Digicel (Jamaica) ltd", "Anguilla"),

            new NetworkData(722, 310, "Claro Argentina", "Antarctica"),

            new NetworkData(344, 920, "C&W", "Antigua and Barbuda"),
            new NetworkData(338, 50, "Digicel (Jamaica) ltd", "Antigua and Barbuda"),

            new NetworkData(722, 310, "Claro Argentina", "Argentina"),
            new NetworkData(722, 7, "Movistar", "Argentina"),
            new NetworkData(722, 34, "Telecom Personal", "Argentina"),

            new NetworkData(283, 1, "ArmenTel", "Armenia"),
            new NetworkData(283, 4, "Karabakh Telecom", "Armenia"),
            new NetworkData(283, 5, "MTS/OJSC Armenia", "Armenia"),
            new NetworkData(283, 10, "Orange", "Armenia"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Armenia"),

            new NetworkData(338, 50, "Digicel (Jamaica) ltd", "Aruba"),
            new NetworkData(363, 1, "Setar GSM", "Aruba"),

            new NetworkData(505, 1, "Telstra", "Australia"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Australia"),
            new NetworkData(505, 3, "Vodafone", "Australia"),
            new NetworkData(505, 2, "Yes Optus", "Australia"),

            new NetworkData(232, 11, "A1", "Austria"),
            new NetworkData(232, 1, "A1", "Austria"),
            new NetworkData(232, 5, "Hutchison 3 Austria GmbH", "Austria"),
            new NetworkData(232, 3, "T-Mobile", "Austria"),
            new NetworkData(232, 7, "T-Mobile", "Austria"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Austria"),

            new NetworkData(400, 1, "Azercell", "Azerbaijan"),
            new NetworkData(400, 4, "Azerfone LLC", "Azerbaijan"),
            new NetworkData(400, 2, "Bakcell", "Azerbaijan"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Azerbaijan"),

            new NetworkData(268, 6, "MEO", "Azores (Portugal)"),
            new NetworkData(268, 3, "Nos comunicacoes SA/Optimus", "Azores (Portugal)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Azores (Portugal)"),
            new NetworkData(268, 1, "Vodafone", "Azores (Portugal)"),

            new NetworkData(364, 39, "The Bahamas Telecommunications Company Ltd", "Bahamas"),

            new NetworkData(426, 1, "Batelco", "Bahrain"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Bahrain"),
            new NetworkData(426, 4, "VIVA", "Bahrain"),
            new NetworkData(426, 2, "Zain BH", "Bahrain"),

            new NetworkData(470, 7, "Airtel", "Bangladesh"),
            new NetworkData(470, 3, "Banglalink", "Bangladesh"),
            new NetworkData(470, 1, "GrameenPhone", "Bangladesh"),
            new NetworkData(470, 2, "Robi", "Bangladesh"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Bangladesh"),

            new NetworkData(342, 600, "Cable & Wireless (Barbados) Limited", "Barbados"),
            new NetworkData(338, 50, "Digicel (Jamaica) ltd", "Barbados"),

            new NetworkData(257, 4, "Best Life", "Belarus"),
            new NetworkData(257, 2, "MTS", "Belarus"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Belarus"),
            new NetworkData(257, 1, "Unitary Enterprise velcom", "Belarus"),

            new NetworkData(206, 20, "Base Company NV/SA", "Belgium"),
            new NetworkData(206, 10, "Mobistar", "Belgium"),
            new NetworkData(206, 1, "Proximus", "Belgium"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Belgium"),

            new NetworkData(702, 67, "BTL", "Belize"),

            new NetworkData(616, 2, "Etisalat", "Benin"),
            new NetworkData(616, 5, "Glomobile Benin", "Benin"),
            new NetworkData(616, 3, "MTN", "Benin"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Benin"),

            new NetworkData(350, 0, "CellularOne - Bermuda", "Bermuda"),
            new NetworkData(338, 50, "Digicel (Jamaica) ltd", "Bermuda"),

            new NetworkData(402, 11, "B-Mobile", "Bhutan"),
            new NetworkData(402, 77, "TashiCell", "Bhutan"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Bhutan"),

            new NetworkData(736, 2, "Entel Bolivia", "Bolivia"),
            new NetworkData(736, 1, "Nuevatel", "Bolivia"),
            new NetworkData(736, 3, "Telecel Bolivia", "Bolivia"),

            new NetworkData(362, 69, "Digicel", "Bonaire (Dutch Antilles)"),
            new NetworkData(362, 91, "UTS Setel", "Bonaire (Dutch Antilles)"),

            new NetworkData(218, 90, "BH mobile", "Bosnia and Herzegovina"),
            new NetworkData(218, 3, "M-tel", "Bosnia and Herzegovina"),
            new NetworkData(218, 5, "Mobi's", "Bosnia and Herzegovina"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Bosnia and Herzegovina"),

            new NetworkData(652, 4, "beMOBILE", "Botswana"),
            new NetworkData(652, 1, "MTN", "Botswana"),
            new NetworkData(652, 2, "Orange Botswana", "Botswana"),

            new NetworkData(724, 5, "Claro", "Brazil"),
            new NetworkData(724, 16, "Oi Brazil", "Brazil"),
            new NetworkData(724, 31, "Oi Movel S.A.", "Brazil"),
            new NetworkData(724, 3, "TIM Brasil-Centro Sul", "Brazil"),
            new NetworkData(724, 4, "TIM Brasil-Rio Norte", "Brazil"),
            new NetworkData(724, 2, "TIM Brasil-Sao Paulo", "Brazil"),
            new NetworkData(724, 23, "Vivo", "Brazil"),
            new NetworkData(724, 10, "Vivo", "Brazil"),
            new NetworkData(724, 6, "Vivo", "Brazil"),
            new NetworkData(724, 11, "Vivo", "Brazil"),

            new NetworkData(528, 2, "B-Mobile Communications", "Brunei Darussalam"),
            new NetworkData(528, 1, "DST Communications", "Brunei Darussalam"),
            new NetworkData(528, 11, "DST Communications", "Brunei Darussalam"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Brunei Darussalam"),

            new NetworkData(284, 1, "Mobitel", "Bulgaria"),
            new NetworkData(284, 5, "Telenor Bulgaria", "Bulgaria"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Bulgaria"),
            new NetworkData(284, 3, "vivacom", "Bulgaria"),

            new NetworkData(613, 2, "Celtel Burkina Faso", "Burkina Faso"),
            new NetworkData(613, 1, "Onatel", "Burkina Faso"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Burkina Faso"),

            new NetworkData(642, 2, "Africell", "Burundi"),
            new NetworkData(642, 1, "Econet Wireless Burundi", "Burundi"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Burundi"),
            new NetworkData(642, 82, "U-Com Burundi", "Burundi"),

            new NetworkData(456, 1, "MobiTel", "Cambodia"),
            new NetworkData(456, 2, "SMARt Axiata", "Cambodia"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Cambodia"),

            new NetworkData(624, 1, "MTN", "Cameroon"),
            new NetworkData(624, 2, "Orange", "Cameroon"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Cameroon"),

            new NetworkData(302, 610, "Bell Mobility", "Canada"),
            new NetworkData(302, 320, "Data & Audio-Visual Enterprises Wireless, Inc", "Canada"),
            new NetworkData(302, 370, "Fido", "Canada"),
            new NetworkData(302, 720, "Rogers Wireless", "Canada"),
            new NetworkData(302, 780, "Saskatchewan telecom", "Canada"),
            new NetworkData(302, 220, "Telus", "Canada"),
            new NetworkData(302, 500, "Videotron Canada", "Canada"),

            new NetworkData(302, 610, "Bell Mobility", "Canada (Alberta)"),
            new NetworkData(302, 720, "Rogers Wireless", "Canada (Alberta)"),

            new NetworkData(302, 610, "Bell Mobility", "Canada (British Colombia)"),
            new NetworkData(302, 720, "Rogers Wireless", "Canada (British Colombia)"),

            new NetworkData(302, 610, "Bell Mobility", "Canada (Manitoba)"),
            new NetworkData(302, 720, "Rogers Wireless", "Canada (Manitoba)"),

            new NetworkData(302, 610, "Bell Mobility", "Canada (New Brunswick)"),
            new NetworkData(302, 720, "Rogers Wireless", "Canada (New Brunswick)"),

            new NetworkData(302, 610, "Bell Mobility", "Canada (Newfoundland)"),
            new NetworkData(302, 720, "Rogers Wireless", "Canada (Newfoundland)"),

            new NetworkData(302, 610, "Bell Mobility", "Canada (Northwest Territories)"),

            new NetworkData(302, 610, "Bell Mobility", "Canada (Nova Scotia)"),
            new NetworkData(302, 720, "Rogers Wireless", "Canada (Nova Scotia)"),

            new NetworkData(302, 610, "Bell Mobility", "Canada (Ontario)"),
            new NetworkData(302, 720, "Rogers Wireless", "Canada (Ontario)"),

            new NetworkData(302, 610, "Bell Mobility", "Canada (Prince Edward Island)"),
            new NetworkData(302, 720, "Rogers Wireless", "Canada (Prince Edward Island)"),

            new NetworkData(302, 610, "Bell Mobility", "Canada (Quebec)"),
            new NetworkData(302, 720, "Rogers Wireless", "Canada (Quebec)"),

            new NetworkData(302, 610, "Bell Mobility", "Canada (Saskatchewan)"),
            new NetworkData(302, 720, "Rogers Wireless", "Canada (Saskatchewan)"),

            new NetworkData(302, 610, "Bell Mobility", "Canada (Yukon Territory)"),

            new NetworkData(214, 7, "Movistar", "Canary Islands (Spain)"),
            new NetworkData(214, 3, "Orange", "Canary Islands (Spain)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Canary Islands (Spain)"),
            new NetworkData(214, 1, "Vodafone", "Canary Islands (Spain)"),
            new NetworkData(214, 6, "Vodafone España, S.A.U.", "Canary Islands (Spain)"),

            new NetworkData(625, 1, "CVMovel", "Cape Verde"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Cape Verde"),
            new NetworkData(625, 2, "Unitel T+", "Cape Verde"),

            new NetworkData(338, 50, "Digicel (Jamaica) ltd", "Cayman Islands"),
            new NetworkData(346, 140, "Lime", "Cayman Islands"),

            new NetworkData(623, 1, "Etisalat", "Central African Republic"),
            new NetworkData(623, 2, "Telecel Centrafrique", "Central African Republic"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Central African Republic"),

            new NetworkData(214, 7, "Movistar", "Ceuta (Spain)"),
            new NetworkData(214, 3, "Orange", "Ceuta (Spain)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Ceuta (Spain)"),
            new NetworkData(214, 1, "Vodafone", "Ceuta (Spain)"),
            new NetworkData(214, 6, "Vodafone España, S.A.U.", "Ceuta (Spain)"),

            new NetworkData(622, 1, "Airtel Chad", "Chad"),
            new NetworkData(622, 3, "MILLICOM TCHAD", "Chad"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Chad"),

            new NetworkData(730, 3, "Claro", "Chile"),
            new NetworkData(730, 1, "Entel PCS", "Chile"),
            new NetworkData(730, 2, "Telefonica Moviles", "Chile"),

            new NetworkData(460, 0, "China Mobile", "China"),
            new NetworkData(460, 1, "China Unicom", "China"),
            new NetworkData(901, 5, "Thuraya (satellite)", "China"),

            new NetworkData(505, 1, "Telstra", "Christmas Island"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Christmas Island"),
            new NetworkData(505, 3, "Vodafone", "Christmas Island"),

            new NetworkData(901, 5, "Thuraya (satellite)", "Cocos (Keeling) Islands"),

            new NetworkData(732, 101, "Claro", "Colombia"),
            new NetworkData(732, 123, "movistar", "Colombia"),
            new NetworkData(732, 111, "Tigo", "Colombia"),

            new NetworkData(654, 1, "HURI", "Comoros"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Comoros"),

            new NetworkData(629, 1, "Airtel (celtel)", "Congo, (Brazzaville)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Congo, (Brazzaville)"),

            new NetworkData(630, 2, "Airtel", "Congo, (Dem.Rep., Kinshasa)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Congo, (Dem.Rep., Kinshasa)"),
            new NetworkData(630, 1, "VODACOM CONGO", "Congo, (Dem.Rep., Kinshasa)"),

            new NetworkData(548, 1, "Telecom Cook Islands", "Cook Islands"),

            new NetworkData(208, 20, "Bouygues", "Corsica (France)"),
            new NetworkData(208, 1, "Orange", "Corsica (France)"),
            new NetworkData(208, 10, "SFR", "Corsica (France)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Corsica (France)"),

            new NetworkData(712, 3, "CLARO Costa Rica", "Costa Rica"),
            new NetworkData(712, 1, "I.C.E.", "Costa Rica"),
            new NetworkData(712, 4, "Movistar", "Costa Rica"),

            new NetworkData(219, 1, "T-Mobile", "Croatia (Local Name: Hrvatska)"),
            new NetworkData(219, 2, "Tele2", "Croatia (Local Name: Hrvatska)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Croatia (Local Name: Hrvatska)"),
            new NetworkData(219, 10, "VIPnet", "Croatia (Local Name: Hrvatska)"),

            new NetworkData(368, 1, "ETECSA", "Cuba"),

            new NetworkData(362, 69, "Digicel", "Curacao (Dutch Antilles)"),
            new NetworkData(362, 91, "UTS Setel", "Curacao (Dutch Antilles)"),

            new NetworkData(280, 1, "Cytamobile-Vodafone", "Cyprus"),
            new NetworkData(280, 10, "MTN", "Cyprus"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Cyprus"),

            new NetworkData(230, 2, "O2-Czech Republic", "Czech Republic"),
            new NetworkData(230, 1, "T-Mobile", "Czech Republic"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Czech Republic"),
            new NetworkData(230, 3, "Vodafone", "Czech Republic"),

            new NetworkData(238, 1, "TDC", "Denmark"),
            new NetworkData(238, 2, "Telenor", "Denmark"),
            new NetworkData(238, 20, "TeliaDK", "Denmark"),
            new NetworkData(238, 30, "TeliaDK", "Denmark"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Denmark"),

            new NetworkData(340, 20, "Digicel F", "Desirade (French Antilles)"),
            new NetworkData(340, 1, "Orange Caraibe", "Desirade (French Antilles)"),

            new NetworkData(638, 1, "Evatis", "Djibouti"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Djibouti"),

            new NetworkData(338, 50, "Digicel (Jamaica) ltd", "Dominica"),
            new NetworkData(366, 110, "Lime", "Dominica"),

            new NetworkData(370, 2, "CLARO DOMINICANA", "Dominican Republic"),
            new NetworkData(370, 1, "Orange", "Dominican Republic"),
            new NetworkData(370, 4, "Trilogy Dominicana", "Dominican Republic"),

            new NetworkData(424, 3, "du", "Dubai (United Arab Emirates)"),
            new NetworkData(424, 2, "Etisalat", "Dubai (United Arab Emirates)"),

            new NetworkData(514, 2, "Timor Telecom", "East Timor"),

            new NetworkData(730, 1, "Entel PCS", "Easter Island"),

            new NetworkData(740, 1, "Claro", "Ecuador"),
            new NetworkData(740, 0, "Movistar", "Ecuador"),

            new NetworkData(602, 3, "Etisalat", "Egypt"),
            new NetworkData(602, 1, "MobiNil", "Egypt"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Egypt"),
            new NetworkData(602, 2, "Vodafone", "Egypt"),

            new NetworkData(706, 1, "Claro", "El Salvador"),
            new NetworkData(706, 2, "Digicel", "El Salvador"),

            new NetworkData(627, 3, "Green Com", "Equatorial Guinea"),
            new NetworkData(627, 1, "Orange GQ", "Equatorial Guinea"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Equatorial Guinea"),

            new NetworkData(901, 5, "Thuraya (satellite)", "Eritrea"),

            new NetworkData(248, 2, "Elisa", "Estonia"),
            new NetworkData(248, 1, "EMT", "Estonia"),
            new NetworkData(248, 3, "Tele2", "Estonia"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Estonia"),

            new NetworkData(636, 1, "ETMTN", "Ethiopia"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Ethiopia"),

            new NetworkData(750, 0, "Cable & Wireless", "Falkland Islands (Malvinas)"),

            new NetworkData(288, 1, "Faroese Telecom", "Faroe Islands"),
            new NetworkData(288, 2, "Vodafone Faroe Island", "Faroe Islands"),

            new NetworkData(350, 1, "AT&T Wireless", "Ferry- and cruiseships"),
            new NetworkData(901, 12, "Maritime Communications Partner AS", "Ferry- and cruiseships"),
            new NetworkData(274, 8, "On Waves", "Ferry- and cruiseships"),
            new NetworkData(901, 27, "OnMarine", "Ferry- and cruiseships"),
            new NetworkData(222, 50, "TIM Maritime Services", "Ferry- and cruiseships"),
            new NetworkData(901, 19, "Vodafone Malta", "Ferry- and cruiseships"),

            new NetworkData(542, 2, "Digicel", "Fiji"),
            new NetworkData(542, 1, "Vodafone Fiji", "Fiji"),

            new NetworkData(244, 14, "Alands Mobiltelefon AB", "Finland"),
            new NetworkData(244, 12, "DNA Ltd", "Finland"),
            new NetworkData(244, 21, "Elisa", "Finland"),
            new NetworkData(244, 5, "Elisa", "Finland"),
            new NetworkData(244, 91, "Telia Sonera", "Finland"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Finland"),

            new NetworkData(208, 20, "Bouygues", "France"),
            new NetworkData(208, 1, "Orange", "France"),
            new NetworkData(208, 10, "SFR", "France"),
            new NetworkData(901, 5, "Thuraya (satellite)", "France"),

            new NetworkData(340, 20, "Digicel F", "French Guiana"),
            new NetworkData(340, 1, "Orange Caraibe", "French Guiana"),

            new NetworkData(547, 20, "VINI", "French Polynesia"),
            new NetworkData(547, 15, "Vodafone French Polynesia", "French Polynesia"),

            new NetworkData(628, 3, "Airtel", "Gabon"),
            new NetworkData(628, 2, "Etisalat", "Gabon"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Gabon"),

            new NetworkData(740, 1, "Claro", "Galapagos Islands"),

            new NetworkData(607, 2, "Africell", "Gambia"),
            new NetworkData(607, 3, "Comium", "Gambia"),
            new NetworkData(607, 4, "Qcell", "Gambia"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Gambia"),

            new NetworkData(425, 5, "Paltel", "Gaza strip"),

            new NetworkData(282, 1, "Geocell", "Georgia"),
            new NetworkData(282, 2, "Magticom", "Georgia"),
            new NetworkData(282, 4, "Mobitel", "Georgia"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Georgia"),

            new NetworkData(262, 3, "E-Plus", "Germany"),
            new NetworkData(262, 7, "O2", "Germany"),
            new NetworkData(262, 8, "O2", "Germany"),
            new NetworkData(262, 1, "Telekom Deutschland", "Germany"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Germany"),
            new NetworkData(262, 2, "Vodafone", "Germany"),

            new NetworkData(620, 6, "Airtel", "Ghana"),
            new NetworkData(620, 7, "Glo", "Ghana"),
            new NetworkData(620, 1, "MTN", "Ghana"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Ghana"),
            new NetworkData(620, 3, "Tigo", "Ghana"),
            new NetworkData(620, 2, "Vodafone Ghana", "Ghana"),

            new NetworkData(266, 1, "Gibtel", "Gibraltar"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Gibraltar"),

            new NetworkData(202, 1, "Cosmote", "Greece"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Greece"),
            new NetworkData(202, 5, "Vodafone-Panafon", "Greece"),
            new NetworkData(202, 10, "WIND", "Greece"),

            new NetworkData(290, 1, "TELE Greenland", "Greenland"),

            new NetworkData(338, 50, "Digicel (Jamaica) ltd", "Grenada"),
            new NetworkData(352, 110, "Lime", "Grenada"),

            new NetworkData(340, 8, "Dauphin", "Guadeloupe"),
            new NetworkData(340, 20, "Digicel F", "Guadeloupe"),
            new NetworkData(340, 1, "Orange Caraibe", "Guadeloupe"),

            new NetworkData(310, 370, "Docomo Pacific", "Guam"),
            new NetworkData(310, 470, "Docomo Pacific Inc.", "Guam"),
            new NetworkData(310, 140, "Pulse Mobile", "Guam"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Guam"),

            new NetworkData(704, 1, "Claro", "Guatemala"),
            new NetworkData(704, 2, "Conmcel", "Guatemala"),
            new NetworkData(704, 3, "Telefonica Guatamala", "Guatemala"),

            new NetworkData(234, 3, "Airtel-Vodafone", "Guernsey"),
            new NetworkData(234, 50, "Jersey Telecom", "Guernsey"),
            new NetworkData(234, 55, "Sure", "Guernsey"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Guernsey"),

            new NetworkData(611, 4, "MTN-Areeba Guinea", "Guinea"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Guinea"),

            new NetworkData(632, 2, "MTN Guinee-Bissau SA", "Guinea-Bissau"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Guinea-Bissau"),

            new NetworkData(738, 2, "Cellink Plus", "Guyana"),
            new NetworkData(338, 50, "Digicel (Jamaica) ltd", "Guyana"),
            new NetworkData(738, 1, "Digicel Guyana", "Guyana"),

            new NetworkData(338, 50, "Digicel (Jamaica) ltd", "Haiti"),
            new NetworkData(372, 3, "Natcom", "Haiti"),

            new NetworkData(234, 55, "Sure", "Herm (Guernsey)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Herm (Guernsey)"),

            new NetworkData(708, 2, "Celtel", "Honduras"),
            new NetworkData(708, 1, "Sercom", "Honduras"),

            new NetworkData(454, 3, "3", "Hong Kong"),
            new NetworkData(454, 4, "3G", "Hong Kong"),
            new NetworkData(454, 12, "China Mobile", "Hong Kong"),
            new NetworkData(454, 0, "CSL", "Hong Kong"),
            new NetworkData(454, 19, "PCCW", "Hong Kong"),
            new NetworkData(454, 6, "SmarTone", "Hong Kong"),

            new NetworkData(216, 30, "T Mobile", "Hungary"),
            new NetworkData(216, 1, "Telenor", "Hungary"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Hungary"),
            new NetworkData(216, 70, "Vodafone", "Hungary"),

            new NetworkData(214, 7, "Movistar", "Ibiza (Spain)"),
            new NetworkData(214, 3, "Orange", "Ibiza (Spain)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Ibiza (Spain)"),
            new NetworkData(214, 1, "Vodafone", "Ibiza (Spain)"),
            new NetworkData(214, 6, "Vodafone España, S.A.U.", "Ibiza (Spain)"),

            new NetworkData(274, 11, "Nova", "Iceland"),
            new NetworkData(274, 1, "Síminn hf", "Iceland"),
            new NetworkData(274, 2, "Vodafone", "Iceland"),

            new NetworkData(901, 14, "AeroMobile", "In-flight services"),
            new NetworkData(901, 15, "OnAir", "In-flight services"),

            new NetworkData(404, 42, "Aircel Limited", "India"),
            new NetworkData(405, 801, "Aircel Limited (Andhra Pradesh)", "India"),
            new NetworkData(405, 800, "Aircel Limited (Delhi)", "India"),
            new NetworkData(404, 35, "Aircel Limited (Himachal Pradesh)", "India"),
            new NetworkData(404, 25, "Aircel Limited (Jharhad)", "India"),
            new NetworkData(405, 803, "Aircel Limited (Karnataka)", "India"),
            new NetworkData(405, 809, "Aircel Limited (Kerala)", "India"),
            new NetworkData(404, 91, "Aircel Limited (Kolkata)", "India"),
            new NetworkData(405, 804, "Aircel Limited (Maharashtra and Goa)", "India"),
            new NetworkData(405, 805, "Aircel Limited (Mumbai)", "India"),
            new NetworkData(404, 28, "Aircel Limited (Orissa)", "India"),
            new NetworkData(404, 17, "Aircel Limited (West Bengal)", "India"),
            new NetworkData(405, 70, "Idea Cellular", "India"),
            new NetworkData(404, 82, "Idea Cellular", "India"),
            new NetworkData(405, 848, "Idea Cellular", "India"),
            new NetworkData(405, 799, "Idea Cellular", "India"),
            new NetworkData(404, 87, "Idea Cellular", "India"),
            new NetworkData(405, 852, "Idea Cellular", "India"),
            new NetworkData(404, 89, "Idea Cellular", "India"),
            new NetworkData(404, 68, "Mahanagar Telephone Nigam Ltd", "India"),
            new NetworkData(404, 69, "Mahanagar Telephone Nigam Ltd", "India"),
            new NetworkData(404, 67, "Reliance Telecom Ltd", "India"),
            new NetworkData(405, 44, "TATA Docomo Tamil Nadu", "India"),
            new NetworkData(405, 37, "TaTa Services", "India"),
            new NetworkData(405, 27, "Tata Teleservices Bihar", "India"),
            new NetworkData(405, 30, "Tata Teleservices Gujarat", "India"),
            new NetworkData(405, 31, "Tata Teleservices Haryana", "India"),
            new NetworkData(405, 34, "Tata Teleservices Karnataka", "India"),
            new NetworkData(405, 35, "Tata Teleservices Kerala", "India"),
            new NetworkData(405, 36, "Tata Teleservices Kolkata", "India"),
            new NetworkData(405, 38, "Tata Teleservices MP", "India"),
            new NetworkData(405, 41, "Tata Teleservices Orissa", "India"),
            new NetworkData(405, 42, "Tata Teleservices Punjab", "India"),
            new NetworkData(405, 43, "Tata Teleservices Rajastan", "India"),
            new NetworkData(405, 45, "Tata Teleservices UP East", "India"),
            new NetworkData(405, 46, "Tata Teleservices UP West", "India"),
            new NetworkData(901, 5, "Thuraya (satellite)", "India"),
            new NetworkData(404, 11, "Vodafone - Delhi", "India"),

            new NetworkData(404, 49, "AirTel - Andhra Pradesh Circle", "India (Andra Pradesh)"),
            new NetworkData(404, 7, "IDEA Cellular - Andhra Pradesh", "India (Andra Pradesh)"),
            new NetworkData(405, 25, "Tata Teleservices Andhra Pradesh", "India (Andra Pradesh)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "India (Andra Pradesh)"),
            new NetworkData(404, 13, "Vodafone - Mumbai", "India (Andra Pradesh)"),

            new NetworkData(901, 5, "Thuraya (satellite)", "India (Assam)"),

            new NetworkData(405, 25, "Tata Teleservices Andhra Pradesh", "India (Bihar)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "India (Bihar)"),

            new NetworkData(404, 92, "AirTel - Mumbai", "India (Bombay/Mumbai)"),
            new NetworkData(404, 21, "Loop Mobile (BPL)", "India (Bombay/Mumbai)"),
            new NetworkData(405, 35, "TATA Docomo Mumbai", "India (Bombay/Mumbai)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "India (Bombay/Mumbai)"),
            new NetworkData(404, 20, "Vodafone - Mumbai", "India (Bombay/Mumbai)"),

            new NetworkData(404, 31, "AirTel - Kolkata, India", "India (Calcutta/Kolkata)"),
            new NetworkData(405, 25, "Tata Teleservices Andhra Pradesh", "India (Calcutta/Kolkata)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "India (Calcutta/Kolkata)"),
            new NetworkData(404, 30, "Vodafone - Kolkata", "India (Calcutta/Kolkata)"),

            new NetworkData(404, 10, "AirTel - City of Delhi", "India (Dehli)"),
            new NetworkData(404, 4, "IDEA CELLULAR - Delhi", "India (Dehli)"),
            new NetworkData(405, 25, "Tata Teleservices Andhra Pradesh", "India (Dehli)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "India (Dehli)"),

            new NetworkData(404, 90, "AirTel - Maharashtra", "India (Goa)"),
            new NetworkData(404, 22, "IDEA Cellular - Maharashtra", "India (Goa)"),
            new NetworkData(405, 35, "TATA Docomo Mumbai", "India (Goa)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "India (Goa)"),
            new NetworkData(404, 27, "Vodafone - Maharashtra & Goa", "India (Goa)"),

            new NetworkData(404, 98, "AirTel - Gujarat", "India (Gujarat)"),
            new NetworkData(404, 24, "IDEA Cellular - Gujarat", "India (Gujarat)"),
            new NetworkData(405, 25, "Tata Teleservices Andhra Pradesh", "India (Gujarat)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "India (Gujarat)"),
            new NetworkData(404, 5, "Vodafone - Gujarat", "India (Gujarat)"),

            new NetworkData(404, 96, "AirTel - Haryana", "India (Haryana)"),
            new NetworkData(404, 12, "Idea (Escotel) Haryana - Escotel Haryana", "India (Haryana)"),
            new NetworkData(405, 25, "Tata Teleservices Andhra Pradesh", "India (Haryana)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "India (Haryana)"),
            new NetworkData(404, 1, "Vodafone - Mumbai", "India (Haryana)"),

            new NetworkData(404, 3, "AirTel - Himachal Pradesh Circle", "India (Himachal Pradesh)"),
            new NetworkData(405, 25, "Tata Teleservices Andhra Pradesh", "India (Himachal Pradesh)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "India (Himachal Pradesh)"),

            new NetworkData(404, 45, "Airtel - Karnataka Circle", "India (Karnataka)"),
            new NetworkData(404, 44, "Idea Cellular", "India (Karnataka)"),
            new NetworkData(405, 25, "Tata Teleservices Andhra Pradesh", "India (Karnataka)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "India (Karnataka)"),
            new NetworkData(404, 86, "Vodafone - Mumbai", "India (Karnataka)"),

            new NetworkData(404, 95, "AirTel - Kerala", "India (Kerala)"),
            new NetworkData(404, 19, "Idea (Escotel) Kerala", "India (Kerala)"),
            new NetworkData(405, 25, "Tata Teleservices Andhra Pradesh", "India (Kerala)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "India (Kerala)"),
            new NetworkData(404, 46, "Vodafone - Kerala", "India (Kerala)"),

            new NetworkData(404, 93, "AirTel - Madhya Pradesh", "India (Madhya Pradesh)"),
            new NetworkData(404, 78, "IDEA Cellular - Madhya Pradesh", "India (Madhya Pradesh)"),
            new NetworkData(405, 25, "Tata Teleservices Andhra Pradesh", "India (Madhya Pradesh)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "India (Madhya Pradesh)"),

            new NetworkData(404, 41, "Aircel", "India (Madras/Chennai)"),
            new NetworkData(404, 40, "AirTel - Chennai, India", "India (Madras/Chennai)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "India (Madras/Chennai)"),
            new NetworkData(404, 84, "Vodafone - Mumbai", "India (Madras/Chennai)"),

            new NetworkData(404, 90, "AirTel - Maharashtra", "India (Maharashtra)"),
            new NetworkData(404, 22, "IDEA Cellular - Maharashtra", "India (Maharashtra)"),
            new NetworkData(405, 35, "TATA Docomo Mumbai", "India (Maharashtra)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "India (Maharashtra)"),
            new NetworkData(404, 27, "Vodafone - Maharashtra & Goa", "India (Maharashtra)"),

            new NetworkData(405, 25, "Tata Teleservices Andhra Pradesh", "India (Orissa)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "India (Orissa)"),

            new NetworkData(901, 5, "Thuraya (satellite)", "India (Pondicherry)"),

            new NetworkData(404, 2, "AirTel - Punjab", "India (Punjab)"),
            new NetworkData(404, 14, "Idea Punjab (India)", "India (Punjab)"),
            new NetworkData(405, 25, "Tata Teleservices Andhra Pradesh", "India (Punjab)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "India (Punjab)"),
            new NetworkData(404, 88, "Vodafone - Mumbai", "India (Punjab)"),

            new NetworkData(404, 70, "AIRTEL - Rajasthan, India", "India (Rajasthan)"),
            new NetworkData(405, 25, "Tata Teleservices Andhra Pradesh", "India (Rajasthan)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "India (Rajasthan)"),
            new NetworkData(404, 60, "Vodafone - Mumbai", "India (Rajasthan)"),

            new NetworkData(404, 94, "AirTel - Tamilnadu", "India (Tamil Nadu)"),
            new NetworkData(405, 25, "Tata Teleservices Andhra Pradesh", "India (Tamil Nadu)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "India (Tamil Nadu)"),
            new NetworkData(404, 43, "Vodafone - Tamil Nadu", "India (Tamil Nadu)"),

            new NetworkData(405, 25, "Tata Teleservices Andhra Pradesh", "India (Uttar Pradesh East)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "India (Uttar Pradesh East)"),
            new NetworkData(404, 15, "Vodafone - Mumbai", "India (Uttar Pradesh East)"),

            new NetworkData(404, 97, "AirTel - Uttar Pradesh (West) India", "India (Uttar Pradesh West)"),
            new NetworkData(404, 56, "Idea (Escotel) UP West - Escotel UP (West", "India (Uttar Pradesh West)"),
            new NetworkData(405, 25, "Tata Teleservices Andhra Pradesh", "India (Uttar Pradesh West)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "India (Uttar Pradesh West)"),
            new NetworkData(405, 66, "Vodafone - Mumbai", "India (Uttar Pradesh West)"),

            new NetworkData(405, 51, "AirTel", "India (West Bengal)"),
            new NetworkData(405, 25, "Tata Teleservices Andhra Pradesh", "India (West Bengal)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "India (West Bengal)"),
            new NetworkData(405, 67, "Vodafone - Mumbai", "India (West Bengal)"),

            new NetworkData(510, 89, "3", "Indonesia"),
            new NetworkData(510, 8, "Axis", "Indonesia"),
            new NetworkData(510, 1, "INDOSAT", "Indonesia"),
            new NetworkData(510, 10, "Telkomsel", "Indonesia"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Indonesia"),
            new NetworkData(510, 11, "XL", "Indonesia"),

            new NetworkData(432, 11, "MCI", "Iran (Islamic Republic of)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Iran (Islamic Republic of)"),

            new NetworkData(418, 5, "Asian cell", "Iraq"),
            new NetworkData(418, 40, "Korek Telecom Ltd.", "Iraq"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Iraq"),
            new NetworkData(418, 20, "Zain", "Iraq"),
            new NetworkData(418, 30, "Zain", "Iraq"),

            new NetworkData(272, 3, "Meteor", "Ireland"),
            new NetworkData(272, 2, "O2", "Ireland"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Ireland"),
            new NetworkData(272, 1, "Vodafone", "Ireland"),

            new NetworkData(234, 58, "Manx Telecom", "Isle Of Man"),
            new NetworkData(234, 55, "Sure", "Isle Of Man"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Isle Of Man"),

            new NetworkData(425, 2, "Cellcom", "Israel"),
            new NetworkData(425, 1, "Orange", "Israel"),
            new NetworkData(425, 3, "Pelephone", "Israel"),

            new NetworkData(222, 1, "Telecom Italia Mobile", "Italy"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Italy"),
            new NetworkData(222, 10, "Vodafone", "Italy"),
            new NetworkData(222, 88, "Wind", "Italy"),

            new NetworkData(612, 2, "Etisalat", "Ivory Coast"),
            new NetworkData(612, 5, "MTN Ivory Coast", "Ivory Coast"),
            new NetworkData(612, 3, "Orange", "Ivory Coast"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Ivory Coast"),

            new NetworkData(338, 50, "Digicel (Jamaica) ltd", "Jamaica"),
            new NetworkData(338, 180, "Lime", "Jamaica"),

            new NetworkData(440, 10, "NTT DoCoMo, Inc", "Japan"),
            new NetworkData(440, 20, "Softbank", "Japan"),

            new NetworkData(234, 3, "Airtel-Vodafone", "Jersey"),
            new NetworkData(234, 50, "Jersey Telecom", "Jersey"),
            new NetworkData(234, 55, "Sure", "Jersey"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Jersey"),

            new NetworkData(416, 77, "Orange", "Jordan"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Jordan"),
            new NetworkData(416, 3, "Umniah", "Jordan"),
            new NetworkData(416, 1, "Zain/J.M.T.S", "Jordan"),

            new NetworkData(401, 1, "Beeline", "Kazakhstan"),
            new NetworkData(401, 2, "Kcell", "Kazakhstan"),
            new NetworkData(401, 77, "Tele2 Kazahstan", "Kazakhstan"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Kazakhstan"),

            new NetworkData(639, 3, "Airtel", "Kenya"),
            new NetworkData(639, 5, "Econet Wireless", "Kenya"),
            new NetworkData(639, 2, "Safaricom", "Kenya"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Kenya"),

            new NetworkData(450, 8, "KT 3G", "Korea, Republic Of"),
            new NetworkData(450, 2, "KT Freetel", "Korea, Republic Of"),
            new NetworkData(450, 5, "SK Telecom", "Korea, Republic Of"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Korea, Republic Of"),

            new NetworkData(293, 41, "Mobitel", "Kosovo"),
            new NetworkData(293, 41, "Mobitel (Kosovo region)", "Kosovo"),
            new NetworkData(212, 1, "Monaco Telecom", "Kosovo"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Kosovo"),

            new NetworkData(202, 1, "Cosmote", "Kreta (Greece)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Kreta (Greece)"),
            new NetworkData(202, 5, "Vodafone-Panafon", "Kreta (Greece)"),
            new NetworkData(202, 10, "WIND", "Kreta (Greece)"),

            new NetworkData(419, 3, "Ooredoo", "Kuwait"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Kuwait"),
            new NetworkData(419, 4, "Viva-KTC", "Kuwait"),
            new NetworkData(419, 2, "Zain", "Kuwait"),

            new NetworkData(437, 1, "Beeline", "Kyrgyzstan"),
            new NetworkData(437, 5, "MegaCom", "Kyrgyzstan"),
            new NetworkData(250, 2, "Megafon", "Kyrgyzstan"),
            new NetworkData(437, 9, "O!-GSM900/1800-KYRGYZSTAN", "Kyrgyzstan"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Kyrgyzstan"),

            new NetworkData(457, 8, "Beeline", "Lao People's Democratic Republic"),
            new NetworkData(457, 3, "STL Star Telecom comp. Ltd", "Lao People's Democratic Republic"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Lao People's Democratic Republic"),

            new NetworkData(247, 5, "Bite Latvija", "Latvia"),
            new NetworkData(247, 1, "LMT", "Latvia"),
            new NetworkData(247, 2, "Tele 2", "Latvia"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Latvia"),

            new NetworkData(415, 1, "Alfa", "Lebanon"),
            new NetworkData(415, 3, "MIC 2", "Lebanon"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Lebanon"),

            new NetworkData(651, 1, "VODACOM LESOTHO", "Lesotho"),

            new NetworkData(618, 7, "Celcom Telecommunications", "Liberia"),
            new NetworkData(618, 1, "Lonestar Cell", "Liberia"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Liberia"),

            new NetworkData(606, 1, "El Madar", "Libyan Arab Jamahiriya"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Libyan Arab Jamahiriya"),

            new NetworkData(295, 2, "Salt (Liechtenstein) AG", "Liechtenstein"),
            new NetworkData(228, 1, "Swisscom", "Liechtenstein"),
            new NetworkData(295, 5, "Telecom Liechtenstein AG", "Liechtenstein"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Liechtenstein"),

            new NetworkData(246, 2, "Bite GSM", "Lithuania"),
            new NetworkData(246, 1, "Omnitel", "Lithuania"),
            new NetworkData(246, 3, "TELE2", "Lithuania"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Lithuania"),

            new NetworkData(270, 99, "Orange", "Luxembourg"),
            new NetworkData(270, 1, "POST Luxembourg", "Luxembourg"),
            new NetworkData(270, 77, "Tango", "Luxembourg"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Luxembourg"),

            new NetworkData(455, 1, "CTM", "Macau"),
            new NetworkData(455, 3, "Hutchinson/ 3 Maccau", "Macau"),
            new NetworkData(454, 6, "SmarTone", "Macau"),
            new NetworkData(455, 0, "SmarTone", "Macau"),

            new NetworkData(294, 2, "COSMOFON", "Macedonia, The Former Yugoslav Republic of"),
            new NetworkData(294, 1, "T-Mobile Macedonia", "Macedonia, The Former Yugoslav Republic of"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Macedonia, The Former Yugoslav Republic of"),
            new NetworkData(294, 3, "Vip operator", "Macedonia, The Former Yugoslav Republic of"),

            new NetworkData(646, 1, "Airtel", "Madagascar"),
            new NetworkData(646, 4, "Telma Mobile", "Madagascar"),

            new NetworkData(268, 6, "MEO", "Madeira (Portugal)"),
            new NetworkData(268, 3, "Nos comunicacoes SA/Optimus", "Madeira (Portugal)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Madeira (Portugal)"),
            new NetworkData(268, 1, "Vodafone", "Madeira (Portugal)"),

            new NetworkData(650, 10, "Airtel Malawi", "Malawi"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Malawi"),
            new NetworkData(650, 1, "TNM", "Malawi"),

            new NetworkData(502, 19, "Celcom", "Malaysia"),
            new NetworkData(502, 16, "Digi Telecom", "Malaysia"),
            new NetworkData(502, 12, "Maxis Mobile", "Malaysia"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Malaysia"),
            new NetworkData(502, 18, "U Mobile Sdn Bhd", "Malaysia"),

            new NetworkData(472, 1, "Dhiraguu", "Maldives"),
            new NetworkData(472, 2, "Ooredoo Maldives", "Maldives"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Maldives"),

            new NetworkData(610, 1, "Malitel", "Mali"),
            new NetworkData(610, 2, "Orange MALI", "Mali"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Mali"),

            new NetworkData(214, 7, "Movistar", "Mallorca (Spain)"),
            new NetworkData(214, 3, "Orange", "Mallorca (Spain)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Mallorca (Spain)"),
            new NetworkData(214, 1, "Vodafone", "Mallorca (Spain)"),
            new NetworkData(214, 6, "Vodafone España, S.A.U.", "Mallorca (Spain)"),

            new NetworkData(278, 21, "go mobile", "Malta"),
            new NetworkData(278, 77, "Melita Mobile Ltd.", "Malta"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Malta"),
            new NetworkData(278, 1, "Vodafone", "Malta"),

            new NetworkData(340, 20, "Digicel F", "Marie-Galante (French Antilles)"),
            new NetworkData(340, 1, "Orange Caraibe", "Marie-Galante (French Antilles)"),

            new NetworkData(340, 20, "Digicel F", "Martinique"),
            new NetworkData(340, 1, "Orange Caraibe", "Martinique"),

            new NetworkData(609, 2, "Chinguitel", "Mauritania"),
            new NetworkData(609, 1, "MATTEL", "Mauritania"),
            new NetworkData(609, 10, "MAURITEL", "Mauritania"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Mauritania"),

            new NetworkData(617, 10, "EMTEL", "Mauritius"),
            new NetworkData(617, 3, "MTML", "Mauritius"),
            new NetworkData(617, 1, "Orange", "Mauritius"),

            new NetworkData(647, 10, "SFR Reunion", "Mayotte"),

            new NetworkData(214, 7, "Movistar", "Melilla (Spain)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Melilla (Spain)"),
            new NetworkData(214, 1, "Vodafone", "Melilla (Spain)"),
            new NetworkData(214, 6, "Vodafone España, S.A.U.", "Melilla (Spain)"),

            new NetworkData(214, 7, "Movistar", "Menorca (Spain)"),
            new NetworkData(214, 3, "Orange", "Menorca (Spain)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Menorca (Spain)"),
            new NetworkData(214, 1, "Vodafone", "Menorca (Spain)"),
            new NetworkData(214, 6, "Vodafone España, S.A.U.", "Menorca (Spain)"),

            new NetworkData(334, 50, "Iusacell", "Mexico"),
            new NetworkData(334, 30, "movistar", "Mexico"),
            new NetworkData(334, 20, "Telcel", "Mexico"),

            new NetworkData(550, 1, "FSM Telecommunications Corporation", "Micronesia, Federated States of"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Micronesia, Federated States of"),

            new NetworkData(250, 2, "Megafon", "Moldova, Republic of"),
            new NetworkData(259, 2, "MOLDCELL", "Moldova, Republic of"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Moldova, Republic of"),
            new NetworkData(259, 1, "Voxtel", "Moldova, Republic of"),

            new NetworkData(208, 20, "Bouygues", "Monaco"),
            new NetworkData(208, 1, "Orange", "Monaco"),
            new NetworkData(208, 10, "SFR", "Monaco"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Monaco"),

            new NetworkData(428, 99, "MobiCom", "Mongolia"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Mongolia"),
            new NetworkData(428, 88, "Unitel", "Mongolia"),

            new NetworkData(297, 3, "MTEL Montenegro", "Montenegro"),
            new NetworkData(297, 2, "Telekom", "Montenegro"),
            new NetworkData(297, 1, "Telenor (Promonte)", "Montenegro"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Montenegro"),

            new NetworkData(354, 860, "Lime", "Montserrat"),

            new NetworkData(604, 1, "IAM", "Morocco"),
            new NetworkData(604, 0, "Medi Telecom", "Morocco"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Morocco"),
            new NetworkData(604, 2, "Wana", "Morocco"),

            new NetworkData(643, 1, "mCel", "Mozambique"),
            new NetworkData(643, 4, "Vodacom Mozambique", "Mozambique"),

            new NetworkData(414, 1, "MPT GSM Network", "Myanmar"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Myanmar"),

            new NetworkData(649, 1, "MTC", "Namibia"),
            new NetworkData(649, 3, "TN Mobile", "Namibia"),

            new NetworkData(542, 2, "Digicel", "Nauru"),

            new NetworkData(429, 1, "NTC", "Nepal"),
            new NetworkData(429, 2, "Spice Nepal", "Nepal"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Nepal"),

            new NetworkData(204, 16, "T-Mobile NL", "Netherlands"),
            new NetworkData(204, 12, "Telfort B.V.", "Netherlands"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Netherlands"),
            new NetworkData(204, 4, "Vodafone", "Netherlands"),

            new NetworkData(362, 69, "Digicel", "Netherlands Antilles"),
            new NetworkData(362, 51, "Telcell N.V.", "Netherlands Antilles"),
            new NetworkData(362, 91, "UTS Setel", "Netherlands Antilles"),

            new NetworkData(546, 1, "MOBILIS", "New Caledonia"),
            new NetworkData(901, 5, "Thuraya (satellite)", "New Caledonia"),

            new NetworkData(530, 5, "Spark New Zealand", "New Zealand"),
            new NetworkData(530, 1, "Vodafone", "New Zealand"),

            new NetworkData(710, 21, "Claro", "Nicaragua"),
            new NetworkData(710, 30, "Movistar", "Nicaragua"),

            new NetworkData(614, 2, "Airtel", "Niger"),
            new NetworkData(614, 3, "Etisalat", "Niger"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Niger"),

            new NetworkData(621, 20, "Airtel Niger (celtel)", "Nigeria"),
            new NetworkData(621, 60, "EMTS", "Nigeria"),
            new NetworkData(621, 50, "Glo Mobile", "Nigeria"),
            new NetworkData(621, 30, "MTN", "Nigeria"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Nigeria"),

            new NetworkData(505, 10, "Norfolk Telecom", "Norfolk Island"),

            new NetworkData(901, 5, "Thuraya (satellite)", "Northern Cyprus"),
            new NetworkData(286, 1, "Turkcell", "Northern Cyprus"),
            new NetworkData(286, 2, "Vodafone Turkey", "Northern Cyprus"),

            new NetworkData(234, 30, "Everything Everywhere", "Northern Ireland (United Kingdom)"),
            new NetworkData(234, 33, "Everything Everywhere", "Northern Ireland (United Kingdom)"),
            new NetworkData(234, 10, "O2", "Northern Ireland (United Kingdom)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Northern Ireland (United Kingdom)"),
            new NetworkData(234, 15, "Vodafone", "Northern Ireland (United Kingdom)"),

            new NetworkData(310, 470, "Docomo Pacific Inc.", "Northern Mariana Islands"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Northern Mariana Islands"),

            new NetworkData(242, 2, "Netcom", "Norway"),
            new NetworkData(242, 1, "Telenor", "Norway"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Norway"),

            new NetworkData(422, 2, "Oman Mobile", "Oman"),
            new NetworkData(422, 3, "Ooredoo Oman", "Oman"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Oman"),

            new NetworkData(410, 1, "Mobilink", "Pakistan"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Pakistan"),
            new NetworkData(410, 3, "Ufone", "Pakistan"),
            new NetworkData(410, 7, "Warid Telecom (PVT) Ltd", "Pakistan"),
            new NetworkData(410, 4, "Zong (Paktel)", "Pakistan"),

            new NetworkData(901, 5, "Thuraya (satellite)", "Palau"),

            new NetworkData(425, 5, "Paltel", "Palestinian Territory, occupied"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Palestinian Territory, occupied"),
            new NetworkData(425, 6, "Wataniya Mobile", "Palestinian Territory, occupied"),

            new NetworkData(714, 1, "Cable & Wireless", "Panama"),
            new NetworkData(714, 3, "Claro Panama", "Panama"),
            new NetworkData(714, 4, "Digicel", "Panama"),
            new NetworkData(714, 20, "Movistar", "Panama"),

            new NetworkData(537, 3, "Digicel", "Papua New Guinea"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Papua New Guinea"),

            new NetworkData(744, 2, "Claro Paraguay", "Paraguay"),
            new NetworkData(744, 4, "Telecel Paraguay", "Paraguay"),
            new NetworkData(744, 1, "Vox", "Paraguay"),
            new NetworkData(744, 3, "Compa", "Paraguay"),
            new NetworkData(744, 5, "TIM", "Paraguay"),

            new NetworkData(716, 10, "Claro", "Peru"),
            new NetworkData(716, 17, "Nextel Peru", "Peru"),

            new NetworkData(515, 5, "Digitel Mobile/Sun Cellular", "Philippines"),
            new NetworkData(515, 2, "Globe", "Philippines"),
            new NetworkData(515, 3, "SMART Gold", "Philippines"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Philippines"),

            new NetworkData(260, 3, "Orange", "Poland"),
            new NetworkData(260, 6, "P4", "Poland"),
            new NetworkData(260, 1, "Plus", "Poland"),
            new NetworkData(260, 12, "Polsat", "Poland"),
            new NetworkData(260, 2, "T-Mobile", "Poland"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Poland"),

            new NetworkData(268, 6, "MEO", "Portugal"),
            new NetworkData(268, 3, "Nos comunicacoes SA/Optimus", "Portugal"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Portugal"),
            new NetworkData(268, 1, "Vodafone", "Portugal"),

            new NetworkData(310, 380, "AT&T", "Puerto Rico"),
            new NetworkData(310, 410, "AT&T", "Puerto Rico"),
            new NetworkData(330, 1, "Puerto Rico Telephone Company Inc.", "Puerto Rico"),
            new NetworkData(310, 260, "T-Mobile", "Puerto Rico"),

            new NetworkData(427, 1, "Ooredoo (Q-Tel)", "Qatar"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Qatar"),
            new NetworkData(427, 2, "Vodafone Qatar", "Qatar"),

            new NetworkData(202, 1, "Cosmote", "Rhodos (Greece)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Rhodos (Greece)"),
            new NetworkData(202, 5, "Vodafone-Panafon", "Rhodos (Greece)"),
            new NetworkData(202, 10, "WIND", "Rhodos (Greece)"),

            new NetworkData(226, 3, "COSMOTE", "Romania"),
            new NetworkData(226, 5, "DigiMobile", "Romania"),
            new NetworkData(226, 10, "Orange", "Romania"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Romania"),
            new NetworkData(226, 1, "Vodafone RO", "Romania"),

            new NetworkData(250, 99, "Beeline", "Russian Federation"),
            new NetworkData(250, 5, "ETK", "Russian Federation"),
            new NetworkData(250, 2, "Megafon", "Russian Federation"),
            new NetworkData(250, 35, "Motiv", "Russian Federation"),
            new NetworkData(250, 1, "MTS", "Russian Federation"),
            new NetworkData(250, 10, "MTS", "Russian Federation"),
            new NetworkData(250, 3, "Rostelcom", "Russian Federation"),
            new NetworkData(250, 17, "RT-Mobile", "Russian Federation"),
            new NetworkData(250, 39, "RT-Mobile", "Russian Federation"),
            new NetworkData(250, 7, "Smarts", "Russian Federation"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Russian Federation"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Adygeya Republic)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Adygeya Republic)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Adygeya Republic)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Altai Krai)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Altai Krai)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Altai Krai)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Altai Krai)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Altai Republic)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Altai Republic)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Altai Republic)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Amur Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Amur Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Amur Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Amur Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Arkhangelsk Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Arkhangelsk Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Arkhangelsk Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Arkhangelsk Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Astrakhan Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Astrakhan Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Astrakhan Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Astrakhan Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Bashkortostan Republic)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Bashkortostan Republic)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Bashkortostan Republic)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Bashkortostan Republic)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Belgorod Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Bryansk Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Bryansk Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Bryansk Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Bryansk Oblast)"),

            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Buryatia Republic)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Buryatia Republic)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Buryatia Republic)"),

            new NetworkData(250, 2, "Megafon", "Russian Federation (Chechnya Republic)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Chelyabinsk Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Chelyabinsk Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Chelyabinsk Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Chelyabinsk Oblast)"),

            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Chita Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Chita Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Chita Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Chuvashia Republic)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Chuvashia Republic)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Chuvashia Republic)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Chuvashia Republic)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Dagestan Republic)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Evenks Autonomous)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Ingushetia Republic)"),

            new NetworkData(250, 12, "BWC", "Russian Federation (Irkutsk Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Irkutsk Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Irkutsk Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Ivanovo Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Ivanovo Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Ivanovo Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Ivanovo Oblast)"),

            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Jewish Autonomous)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Jewish Autonomous)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Jewish Autonomous)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Kabardino-Balkaria Republic)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Kaliningrad Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Kaliningrad Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Kaliningrad Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Kaliningrad Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Kalmykia Republic)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Kalmykia Republic)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Kalmykia Republic)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Kaluga Oblast)"),
            new NetworkData(250, 12, "BWC", "Russian Federation (Kaluga Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Kaluga Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Kaluga Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Kaluga Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Kamchatka Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Kamchatka Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Kamchatka Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Karachaevo-Cherkessia Republic)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Karelia Republic)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Karelia Republic)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Karelia Republic)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Karelia Republic)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Kemerovo Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Kemerovo Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Kemerovo Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Kemerovo Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Khabarovsk Krai)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Khabarovsk Krai)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Khabarovsk Krai)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Khabarovsk Krai)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Khakassia Republic)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Khakassia Republic)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Khakassia Republic)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Khanty-Mansiysk Autonomous)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Khanty-Mansiysk Autonomous)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Khanty-Mansiysk Autonomous)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Khanty-Mansiysk Autonomous)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Kirov Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Kirov Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Kirov Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Kirov Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Komi Republic)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Komi Republic)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Komi Republic)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Komi Republic)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Komi-Permyaks Autonomous)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Kostroma Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Kostroma Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Kostroma Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Kostroma Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Krasnodar Krai)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Krasnodar Krai)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Krasnodar Krai)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Krasnodar Krai)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Kurgan Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Kurgan Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Kurgan Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Kurgan Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Kursk Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Kursk Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Kursk Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Leningrad Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Leningrad Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Leningrad Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Leningrad Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Lipetsk Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Lipetsk Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Lipetsk Oblast)"),

            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Magadan Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Magadan Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Mari El Republic)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Mari El Republic)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Mari El Republic)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Mordovia Republic)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Mordovia Republic)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Mordovia Republic)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Mordovia Republic)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Moscow Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Moscow Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Moscow Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Moscow Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Moscow)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Moscow)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Moscow)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Moscow)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Murmansk Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Murmansk Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Murmansk Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Murmansk Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Nenetses Autonomous)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Nenetses Autonomous)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Nenetses Autonomous)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Nizhny Novgorod Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Nizhny Novgorod Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Nizhny Novgorod Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Nizhny Novgorod Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Northern Ossetia - Alaniya Republic)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Northern Ossetia - Alaniya Republic)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Northern Ossetia - Alaniya Republic)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Novgorod Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Novgorod Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Novgorod Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Novgorod Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Novosibirsk Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Novosibirsk Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Omsk Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Omsk Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Omsk Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Omsk Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Orel Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Orel Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Orel Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Orel Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Orenburg Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Orenburg Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Orenburg Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Orenburg Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Penza Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Penza Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Perm Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Perm Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Perm Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Perm Oblast)"),

            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Primorsk Krai)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Primorsk Krai)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Primorsk Krai)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Pskov Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Pskov Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Pskov Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Pskov Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Rostov Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Rostov Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Rostov Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Rostov Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Ryazan Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Ryazan Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Ryazan Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Ryazan Oblast)"),

            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Sakha-Yahutiya Republic)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Sakha-Yahutiya Republic)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Sakha-Yahutiya Republic)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Sakhalin Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Sakhalin Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Sakhalin Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Sakhalin Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Samara Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Samara Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Samara Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Samara Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Saratov Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Saratov Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Smolensk Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Smolensk Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Smolensk Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Smolensk Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (St. Petersburg)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (St. Petersburg)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (St. Petersburg)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (St. Petersburg)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Stavropol Krai)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Stavropol Krai)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Stavropol Krai)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Stavropol Krai)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Sverdlovsk Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Sverdlovsk Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Sverdlovsk Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Sverdlovsk Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Taimyr Autonomous)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Taimyr Autonomous)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Taimyr Autonomous)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Taimyr Autonomous)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Tambov Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Tambov Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Tambov Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Tambov Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Tatarstan Republic)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Tatarstan Republic)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Tatarstan Republic)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Tatarstan Republic)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Tomsk Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Tomsk Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Tomsk Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Tomsk Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Tula Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Tula Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Tula Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Tula Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Tver Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Tver Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Tver Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Tver Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Tyumen Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Tyumen Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Tyumen Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Tyumen Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Tyva Republic)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Tyva Republic)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Tyva Republic)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Udmurtia Republic)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Udmurtia Republic)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Udmurtia Republic)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Udmurtia Republic)"),

            new NetworkData(250, 12, "BWC", "Russian Federation (Ulan-Ude)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Ulyanovsk Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Ulyanovsk Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Ulyanovsk Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Ulyanovsk Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Vladimir Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Vladimir Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Vladimir Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Vladimir Oblast)"),

            new NetworkData(250, 12, "BWC", "Russian Federation (Vladivostok)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Volgograd Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Volgograd Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Volgograd Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Volgograd Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Vologda Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Vologda Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Vologda Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Vologda Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Voronezh Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Voronezh Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Voronezh Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Voronezh Oblast)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Yamal Nenetses Autonomous)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Yamal Nenetses Autonomous)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Yamal Nenetses Autonomous)"),

            new NetworkData(250, 99, "Beeline", "Russian Federation (Yaroslavl Oblast)"),
            new NetworkData(250, 13, "Kuban GSM", "Russian Federation (Yaroslavl Oblast)"),
            new NetworkData(250, 2, "Megafon", "Russian Federation (Yaroslavl Oblast)"),
            new NetworkData(250, 1, "MTS", "Russian Federation (Yaroslavl Oblast)"),

            new NetworkData(635, 14, "Airtel Rwanda", "Rwanda"),
            new NetworkData(635, 10, "MTN Rwanda", "Rwanda"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Rwanda"),
            new NetworkData(635, 13, "Tigo Rwanda", "Rwanda"),

            new NetworkData(647, 2, "Outremer Telcom", "Réunion"),
            new NetworkData(647, 10, "SFR Reunion", "Réunion"),

            new NetworkData(362, 91, "UTS Setel", "Saba (Dutch Antilles)"),

            new NetworkData(338, 50, "Digicel (Jamaica) ltd", "Samoa"),
            new NetworkData(549, 0, "Digicel Samoa", "Samoa"),

            new NetworkData(292, 1, "San Marino Telecom", "San Marino"),
            new NetworkData(222, 1, "Telecom Italia Mobile", "San Marino"),
            new NetworkData(901, 5, "Thuraya (satellite)", "San Marino"),
            new NetworkData(222, 10, "Vodafone", "San Marino"),
            new NetworkData(222, 88, "Wind", "San Marino"),

            new NetworkData(626, 1, "CSTmovel", "Sao Tome And Principe"),

            new NetworkData(222, 1, "Telecom Italia Mobile", "Sardinia (Italy)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Sardinia (Italy)"),
            new NetworkData(222, 10, "Vodafone", "Sardinia (Italy)"),
            new NetworkData(222, 88, "Wind", "Sardinia (Italy)"),

            new NetworkData(234, 55, "Sure", "Sark (Guernsey)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Sark (Guernsey)"),

            new NetworkData(901, 5, "Thuraya (satellite)", "Satelite"),

            new NetworkData(420, 3, "Mobily", "Saudi Arabia"),
            new NetworkData(420, 1, "STC", "Saudi Arabia"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Saudi Arabia"),
            new NetworkData(420, 4, "Zain KSA", "Saudi Arabia"),

            new NetworkData(234, 30, "Everything Everywhere", "Scotland (United Kingdom)"),
            new NetworkData(234, 33, "Everything Everywhere", "Scotland (United Kingdom)"),
            new NetworkData(234, 10, "O2", "Scotland (United Kingdom)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Scotland (United Kingdom)"),
            new NetworkData(234, 15, "Vodafone", "Scotland (United Kingdom)"),

            new NetworkData(608, 3, "expresso", "Senegal"),
            new NetworkData(608, 1, "Orange", "Senegal"),
            new NetworkData(608, 2, "SENTEL", "Senegal"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Senegal"),

            new NetworkData(220, 1, "Telenor", "Serbia"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Serbia"),
            new NetworkData(220, 5, "VIP", "Serbia"),
            new NetworkData(220, 3, "Telekom Srbija", "Serbia & Montenegro"),

            new NetworkData(633, 1, "Cable & Wireless", "Seychelles"),
            new NetworkData(633, 10, "Telecom Seychelles Ltd.", "Seychelles"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Seychelles"),

            new NetworkData(424, 3, "du", "Sharjah (United Arab Emirates)"),
            new NetworkData(424, 2, "Etisalat", "Sharjah (United Arab Emirates)"),

            new NetworkData(222, 1, "Telecom Italia Mobile", "Sicilia (Italy)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Sicilia (Italy)"),
            new NetworkData(222, 10, "Vodafone", "Sicilia (Italy)"),
            new NetworkData(222, 88, "Wind", "Sicilia (Italy)"),

            new NetworkData(619, 5, "Africell", "Sierra Leone"),
            new NetworkData(619, 1, "Airtel Sierra Leone", "Sierra Leone"),
            new NetworkData(619, 4, "COMIUM Sierra Leone Limited", "Sierra Leone"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Sierra Leone"),

            new NetworkData(525, 3, "M1", "Singapore"),
            new NetworkData(525, 1, "SingTel", "Singapore"),
            new NetworkData(525, 5, "StarHub", "Singapore"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Singapore"),

            new NetworkData(231, 1, "Orange", "Slovakia"),
            new NetworkData(231, 2, "Slovak Telekom (T-Mobile)", "Slovakia"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Slovakia"),

            new NetworkData(293, 41, "Mobitel", "Slovenia"),
            new NetworkData(293, 40, "SI Mobil - Vodafone", "Slovenia"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Slovenia"),
            new NetworkData(293, 70, "Tusmobil", "Slovenia"),

            new NetworkData(540, 1, "BREEZE", "Solomon Islands"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Solomon Islands"),

            new NetworkData(901, 5, "Thuraya (satellite)", "Somalia"),

            new NetworkData(655, 7, "Cell C", "South Africa"),
            new NetworkData(655, 10, "MTN", "South Africa"),
            new NetworkData(655, 1, "Vodacom", "South Africa"),

            new NetworkData(659, 6, "Zain South Sudan", "South Sudan"),

            new NetworkData(214, 7, "Movistar", "Spain"),
            new NetworkData(214, 3, "Orange", "Spain"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Spain"),
            new NetworkData(214, 1, "Vodafone", "Spain"),
            new NetworkData(214, 6, "Vodafone España, S.A.U.", "Spain"),

            new NetworkData(413, 5, "Airtel", "Sri Lanka"),
            new NetworkData(413, 2, "Dialog", "Sri Lanka"),
            new NetworkData(413, 8, "Hutchison Telecommunications Lanka (Pvt) Limited", "Sri Lanka"),
            new NetworkData(413, 1, "Mobitel", "Sri Lanka"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Sri Lanka"),
            new NetworkData(413, 3, "Tigo/Etisalat", "Sri Lanka"),

            new NetworkData(340, 20, "Digicel F", "St Barth"),
            new NetworkData(340, 1, "Orange Caraibe", "St Barth"),
            new NetworkData(362, 91, "UTS Setel", "St Barth"),

            new NetworkData(362, 91, "UTS Setel", "St Eustatius (Dutch Antilles)"),

            new NetworkData(338, 50, "Digicel (Jamaica) ltd", "St Kitts And Nevis"),
            new NetworkData(356, 110, "Lime", "St Kitts And Nevis"),
            new NetworkData(362, 91, "UTS Setel", "St Kitts And Nevis"),

            new NetworkData(338, 50, "Digicel (Jamaica) ltd", "St Lucia"),
            new NetworkData(358, 110, "Lime", "St Lucia"),

            new NetworkData(362, 91, "UTS Setel", "St Maarten (Dutch Antilles)"),

            new NetworkData(340, 20, "Digicel F", "St Martin"),
            new NetworkData(340, 1, "Orange Caraibe", "St Martin"),
            new NetworkData(362, 91, "UTS Setel", "St Martin"),

            new NetworkData(338, 50, "Digicel (Jamaica) ltd", "St Vincent And The Grenadines"),
            new NetworkData(360, 110, "Lime", "St Vincent And The Grenadines"),

            new NetworkData(901, 5, "Thuraya (satellite)", "Sudan"),
            new NetworkData(634, 1, "Zain Sudan", "Sudan"),

            new NetworkData(746, 3, "Digicel", "Suriname"),
            new NetworkData(746, 4, "Intelsur", "Suriname"),
            new NetworkData(746, 2, "Telesur", "Suriname"),

            new NetworkData(242, 1, "Telenor", "Svalbard and Jan Mayen Islands"),

            new NetworkData(653, 10, "Swazi MTN Limited", "Swaziland"),

            new NetworkData(240, 7, "Tele 2 Sverige AB", "Sweden"),
            new NetworkData(240, 8, "Telenor", "Sweden"),
            new NetworkData(240, 1, "TeliaSonera", "Sweden"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Sweden"),

            new NetworkData(228, 3, "Salt Mobile", "Switzerland"),
            new NetworkData(228, 2, "Sunrise", "Switzerland"),
            new NetworkData(228, 1, "Swisscom", "Switzerland"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Switzerland"),

            new NetworkData(417, 2, "MTN", "Syrian Arab Republic"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Syrian Arab Republic"),

            new NetworkData(466, 92, "Chunghwa", "Taiwan, Province of China"),
            new NetworkData(466, 1, "Far EasTone", "Taiwan, Province of China"),
            new NetworkData(466, 97, "Taiwain Mobile", "Taiwan, Province of China"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Taiwan, Province of China"),

            new NetworkData(436, 4, "Babilon-M", "Tajikistan"),
            new NetworkData(436, 5, "Beeline TJ", "Tajikistan"),
            new NetworkData(250, 2, "Megafon", "Tajikistan"),
            new NetworkData(436, 2, "T-cell", "Tajikistan"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Tajikistan"),

            new NetworkData(640, 5, "Airtel Tanzania", "Tanzania, United Republic of"),
            new NetworkData(640, 2, "MIC Tanzania", "Tanzania, United Republic of"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Tanzania, United Republic of"),
            new NetworkData(640, 4, "Vodacom Tanzania Limited", "Tanzania, United Republic of"),
            new NetworkData(640, 3, "ZANTEL", "Tanzania, United Republic of"),

            new NetworkData(520, 3, "AIS 3G", "Thailand"),
            new NetworkData(520, 1, "AIS/AWN", "Thailand"),
            new NetworkData(520, 18, "DTAC", "Thailand"),
            new NetworkData(520, 5, "dTac Trinet", "Thailand"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Thailand"),
            new NetworkData(520, 4, "True Move", "Thailand"),
            new NetworkData(520, 99, "True Move (Real Future)", "Thailand"),
            new NetworkData(520, 0, "True Move H. Universal", "Thailand"),

            new NetworkData(340, 20, "Digicel F", "The Saints (French Antilles)"),
            new NetworkData(340, 1, "Orange Caraibe", "The Saints (French Antilles)"),

            new NetworkData(460, 0, "China Mobile", "Tibet (China)"),
            new NetworkData(460, 1, "China Unicom", "Tibet (China)"),

            new NetworkData(615, 3, "Etisalat", "Togo"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Togo"),
            new NetworkData(615, 1, "Togo Cellulaire", "Togo"),

            new NetworkData(537, 3, "Digicel", "Tonga"),
            new NetworkData(539, 88, "Digicel", "Tonga"),

            new NetworkData(374, 130, "Digicel", "Trinidad and Tobago"),
            new NetworkData(374, 12, "TSTT", "Trinidad and Tobago"),

            new NetworkData(605, 3, "Ooredoo Tunisie", "Tunisia"),
            new NetworkData(605, 1, "Orange Tunesia", "Tunisia"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Tunisia"),
            new NetworkData(605, 2, "Tuntel", "Tunisia"),

            new NetworkData(286, 3, "AVEA", "Turkey"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Turkey"),
            new NetworkData(286, 1, "Turkcell", "Turkey"),
            new NetworkData(286, 2, "Vodafone Turkey", "Turkey"),

            new NetworkData(438, 1, "MTS", "Turkmenistan"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Turkmenistan"),

            new NetworkData(338, 50, "Digicel (Jamaica) ltd", "Turks and Caicos Islands"),
            new NetworkData(376, 360, "Islandcom", "Turks and Caicos Islands"),
            new NetworkData(376, 350, "Lime GSM", "Turks and Caicos Islands"),

            new NetworkData(641, 22, "Airtel", "Uganda"),
            new NetworkData(641, 1, "Airtel Uganda", "Uganda"),
            new NetworkData(641, 10, "MTN", "Uganda"),
            new NetworkData(641, 14, "Orange Uganda", "Uganda"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Uganda"),

            new NetworkData(255, 3, "Kyivstar", "Ukraine"),
            new NetworkData(255, 6, "Life", "Ukraine"),
            new NetworkData(255, 1, "MTS", "Ukraine"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Ukraine"),
            new NetworkData(255, 7, "Trimob", "Ukraine"),

            new NetworkData(424, 3, "du", "United Arab Emirates"),
            new NetworkData(424, 2, "Etisalat", "United Arab Emirates"),
            new NetworkData(901, 5, "Thuraya (satellite)", "United Arab Emirates"),

            new NetworkData(234, 30, "Everything Everywhere", "United Kingdom"),
            new NetworkData(234, 33, "Everything Everywhere", "United Kingdom"),
            new NetworkData(234, 10, "O2", "United Kingdom"),
            new NetworkData(901, 5, "Thuraya (satellite)", "United Kingdom"),
            new NetworkData(234, 15, "Vodafone", "United Kingdom"),

            new NetworkData(310, 380, "AT&T", "United States"),
            new NetworkData(310, 410, "AT&T", "United States"),
            new NetworkData(311, 40, "Commnet Wireless", "United States"),
            new NetworkData(311, 37, "GCI communications", "United States"),
            new NetworkData(310, 690, "Limitless Mobile LLC", "United States"),
            new NetworkData(310, 72, "Manx NA", "United States"),
            new NetworkData(311, 530, "NewCore Wireless", "United States"),
            new NetworkData(310, 450, "North East Colorado Cellular", "United States"),
            new NetworkData(310, 260, "T-Mobile", "United States"),
            new NetworkData(310, 20, "Union Telephone Company", "United States"),

            new NetworkData(748, 1, "Antel", "Uruguay"),
            new NetworkData(748, 10, "Claro Uruguay", "Uruguay"),
            new NetworkData(748, 7, "Telefonica", "Uruguay"),

            new NetworkData(310, 410, "AT&T", "US (Alabama)"),
            new NetworkData(310, 260, "T-Mobile", "US (Alabama)"),

            new NetworkData(310, 410, "AT&T", "US (Alaska)"),
            new NetworkData(310, 72, "Manx NA", "US (Alaska)"),

            new NetworkData(310, 410, "AT&T", "US (Arizona)"),
            new NetworkData(310, 72, "Manx NA", "US (Arizona)"),
            new NetworkData(310, 260, "T-Mobile", "US (Arizona)"),

            new NetworkData(310, 410, "AT&T", "US (Arkansas)"),
            new NetworkData(310, 260, "T-Mobile", "US (Arkansas)"),

            new NetworkData(310, 410, "AT&T", "US (California)"),
            new NetworkData(310, 260, "T-Mobile", "US (California)"),

            new NetworkData(310, 410, "AT&T", "US (Colorado)"),
            new NetworkData(310, 72, "Manx NA", "US (Colorado)"),
            new NetworkData(310, 260, "T-Mobile", "US (Colorado)"),

            new NetworkData(310, 410, "AT&T", "US (Connecticut)"),
            new NetworkData(310, 260, "T-Mobile", "US (Connecticut)"),

            new NetworkData(310, 410, "AT&T", "US (Delaware)"),
            new NetworkData(310, 260, "T-Mobile", "US (Delaware)"),

            new NetworkData(310, 410, "AT&T", "US (District of Columbia)"),
            new NetworkData(310, 260, "T-Mobile", "US (District of Columbia)"),

            new NetworkData(310, 410, "AT&T", "US (Florida)"),
            new NetworkData(310, 260, "T-Mobile", "US (Florida)"),

            new NetworkData(310, 410, "AT&T", "US (Georgia)"),
            new NetworkData(310, 260, "T-Mobile", "US (Georgia)"),

            new NetworkData(310, 410, "AT&T", "US (Hawaii)"),
            new NetworkData(310, 260, "T-Mobile", "US (Hawaii)"),

            new NetworkData(310, 410, "AT&T", "US (Idaho)"),
            new NetworkData(310, 260, "T-Mobile", "US (Idaho)"),

            new NetworkData(310, 410, "AT&T", "US (Illinois)"),
            new NetworkData(310, 260, "T-Mobile", "US (Illinois)"),

            new NetworkData(310, 410, "AT&T", "US (Indiana)"),
            new NetworkData(310, 260, "T-Mobile", "US (Indiana)"),

            new NetworkData(310, 410, "AT&T", "US (Iowa)"),
            new NetworkData(310, 72, "Manx NA", "US (Iowa)"),
            new NetworkData(310, 260, "T-Mobile", "US (Iowa)"),

            new NetworkData(310, 410, "AT&T", "US (Kansas)"),
            new NetworkData(310, 72, "Manx NA", "US (Kansas)"),
            new NetworkData(310, 260, "T-Mobile", "US (Kansas)"),

            new NetworkData(310, 410, "AT&T", "US (Kentucky)"),
            new NetworkData(310, 72, "Manx NA", "US (Kentucky)"),
            new NetworkData(310, 260, "T-Mobile", "US (Kentucky)"),

            new NetworkData(310, 410, "AT&T", "US (Louisiana)"),
            new NetworkData(310, 260, "T-Mobile", "US (Louisiana)"),

            new NetworkData(310, 410, "AT&T", "US (Maine)"),
            new NetworkData(310, 260, "T-Mobile", "US (Maine)"),

            new NetworkData(310, 410, "AT&T", "US (Maryland)"),
            new NetworkData(310, 72, "Manx NA", "US (Maryland)"),
            new NetworkData(310, 260, "T-Mobile", "US (Maryland)"),

            new NetworkData(310, 410, "AT&T", "US (Massachusetts)"),
            new NetworkData(310, 260, "T-Mobile", "US (Massachusetts)"),

            new NetworkData(310, 410, "AT&T", "US (Michigan)"),
            new NetworkData(310, 72, "Manx NA", "US (Michigan)"),
            new NetworkData(310, 260, "T-Mobile", "US (Michigan)"),

            new NetworkData(310, 410, "AT&T", "US (Minnesota)"),
            new NetworkData(310, 72, "Manx NA", "US (Minnesota)"),
            new NetworkData(310, 260, "T-Mobile", "US (Minnesota)"),

            new NetworkData(310, 410, "AT&T", "US (Mississippi)"),
            new NetworkData(310, 260, "T-Mobile", "US (Mississippi)"),

            new NetworkData(310, 410, "AT&T", "US (Missouri)"),
            new NetworkData(310, 72, "Manx NA", "US (Missouri)"),
            new NetworkData(310, 260, "T-Mobile", "US (Missouri)"),

            new NetworkData(310, 410, "AT&T", "US (Nebraska)"),
            new NetworkData(310, 260, "T-Mobile", "US (Nebraska)"),

            new NetworkData(310, 410, "AT&T", "US (Nevada)"),
            new NetworkData(310, 260, "T-Mobile", "US (Nevada)"),

            new NetworkData(310, 410, "AT&T", "US (New Hampshire)"),
            new NetworkData(310, 260, "T-Mobile", "US (New Hampshire)"),

            new NetworkData(310, 410, "AT&T", "US (New Jersey)"),
            new NetworkData(310, 260, "T-Mobile", "US (New Jersey)"),

            new NetworkData(310, 410, "AT&T", "US (New Mexico)"),
            new NetworkData(310, 72, "Manx NA", "US (New Mexico)"),
            new NetworkData(310, 260, "T-Mobile", "US (New Mexico)"),

            new NetworkData(310, 410, "AT&T", "US (New York)"),
            new NetworkData(310, 72, "Manx NA", "US (New York)"),
            new NetworkData(310, 260, "T-Mobile", "US (New York)"),

            new NetworkData(310, 410, "AT&T", "US (North Carolina)"),

            new NetworkData(310, 410, "AT&T", "US (Ohio)"),
            new NetworkData(310, 72, "Manx NA", "US (Ohio)"),
            new NetworkData(310, 260, "T-Mobile", "US (Ohio)"),

            new NetworkData(310, 410, "AT&T", "US (Oklahoma)"),
            new NetworkData(310, 72, "Manx NA", "US (Oklahoma)"),
            new NetworkData(310, 260, "T-Mobile", "US (Oklahoma)"),

            new NetworkData(310, 410, "AT&T", "US (Oregon)"),
            new NetworkData(310, 260, "T-Mobile", "US (Oregon)"),

            new NetworkData(310, 410, "AT&T", "US (Pennsylvania)"),
            new NetworkData(310, 72, "Manx NA", "US (Pennsylvania)"),
            new NetworkData(310, 260, "T-Mobile", "US (Pennsylvania)"),

            new NetworkData(310, 410, "AT&T", "US (Rhode Island)"),
            new NetworkData(310, 260, "T-Mobile", "US (Rhode Island)"),

            new NetworkData(310, 410, "AT&T", "US (South Carolina)"),

            new NetworkData(310, 410, "AT&T", "US (Tennessee)"),
            new NetworkData(310, 260, "T-Mobile", "US (Tennessee)"),

            new NetworkData(310, 410, "AT&T", "US (Texas)"),
            new NetworkData(310, 72, "Manx NA", "US (Texas)"),
            new NetworkData(310, 260, "T-Mobile", "US (Texas)"),

            new NetworkData(310, 410, "AT&T", "US (Utah)"),
            new NetworkData(310, 260, "T-Mobile", "US (Utah)"),

            new NetworkData(310, 410, "AT&T", "US (Virginia)"),
            new NetworkData(310, 260, "T-Mobile", "US (Virginia)"),

            new NetworkData(310, 410, "AT&T", "US (Washington)"),
            new NetworkData(310, 72, "Manx NA", "US (Washington)"),
            new NetworkData(310, 260, "T-Mobile", "US (Washington)"),

            new NetworkData(310, 410, "AT&T", "US (West Virginia)"),
            new NetworkData(310, 260, "T-Mobile", "US (West Virginia)"),

            new NetworkData(310, 410, "AT&T", "US (Wisconsin)"),
            new NetworkData(310, 72, "Manx NA", "US (Wisconsin)"),
            new NetworkData(310, 260, "T-Mobile", "US (Wisconsin)"),

            new NetworkData(310, 72, "Manx NA", "US (Wyoming)"),

            new NetworkData(434, 5, "Coscom Uzbekistan", "Uzbekistan"),
            new NetworkData(434, 4, "DAEWOO-GSM", "Uzbekistan"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Uzbekistan"),

            new NetworkData(537, 3, "Digicel", "Vanuatu"),
            new NetworkData(541, 5, "Digicel", "Vanuatu"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Vanuatu"),

            new NetworkData(222, 1, "Telecom Italia Mobile", "Vatican City State (Holy See)"),
            new NetworkData(222, 10, "Vodafone", "Vatican City State (Holy See)"),
            new NetworkData(222, 88, "Wind", "Vatican City State (Holy See)"),

            new NetworkData(734, 2, "Digitel GSM", "Venezuela"),
            new NetworkData(734, 6, "Movilnet", "Venezuela"),
            new NetworkData(734, 4, "Movistar", "Venezuela"),

            new NetworkData(452, 7, "Gmobile", "Viet Nam"),
            new NetworkData(452, 1, "MobiFone", "Viet Nam"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Viet Nam"),
            new NetworkData(452, 5, "Vietnamobile", "Viet Nam"),
            new NetworkData(452, 4, "Viettel", "Viet Nam"),
            new NetworkData(452, 2, "Vinaphone", "Viet Nam"),

            new NetworkData(348, 170, "C&W", "Virgin Islands (British)"),
            new NetworkData(348, 570, "CCT", "Virgin Islands (British)"),
            new NetworkData(338, 50, "Digicel (Jamaica) ltd", "Virgin Islands (British)"),

            new NetworkData(310, 380, "AT&T", "Virgin Islands (U.S.)"),
            new NetworkData(310, 410, "AT&T", "Virgin Islands (U.S.)"),

            new NetworkData(234, 30, "Everything Everywhere", "Wales (United Kingdom)"),
            new NetworkData(234, 33, "Everything Everywhere", "Wales (United Kingdom)"),
            new NetworkData(234, 10, "O2", "Wales (United Kingdom)"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Wales (United Kingdom)"),
            new NetworkData(234, 15, "Vodafone", "Wales (United Kingdom)"),

            new NetworkData(425, 1, "Orange", "West Bank"),
            new NetworkData(425, 5, "Paltel", "West Bank"),

            new NetworkData(604, 1, "IAM", "Western Sahara"),
            new NetworkData(604, 0, "Medi Telecom", "Western Sahara"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Western Sahara"),

            new NetworkData(421, 2, "MTN", "Yemen"),
            new NetworkData(421, 1, "Sabafon", "Yemen"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Yemen"),

            new NetworkData(645, 1, "Airtel Zambia", "Zambia"),
            new NetworkData(901, 5, "Thuraya (satellite)", "Zambia"),
            new NetworkData(645, 3, "Zamtel Zambia", "Zambia"),

            new NetworkData(640, 5, "Airtel Tanzania", "Zanzibar"),

            new NetworkData(648, 4, "Econet", "Zimbabwe"),

            new NetworkData(244, 91, "Telia Sonera", "Åland Islands (Finland)")
        };

        /// <summary>
        /// Returns the first table row whose Mcc and Mnc both equal the arguments, or null. Callers
        /// get null both when an argument is missing and when no row matches, and they cannot tell
        /// these two cases apart from the result. The parameters are nullable, so a caller can pass
        /// codes it could not read without checking them first. The result is the shared row object
        /// from the static list, not a new one, so every caller who looks up the same pair gets
        /// that same object.
        /// </summary>
        public static NetworkData Get(int? mcc, int? mnc)
        {
            // Both codes must be present; there is no partial lookup on one code alone. For
            // example, Get(250, null) returns null at once and never scans the list, even though
            // many rows have 250 as a value. This check also guards the .Value reads below, which
            // would throw on a null nullable.
            if (mcc == null || mnc == null)
                return null;

            // Walks the list in declaration order and stops at the first row where both numbers
            // match, so each call is a linear scan of up to the whole table. When a pair occurs
            // more than once, the earliest row wins. For example, (293, 41) has two rows under
            // "Kosovo", named "Mobitel" and "Mobitel (Kosovo region)", plus a later "Slovenia"
            // row, and only the first "Kosovo" row is ever returned. Values found in no row, such
            // as a negative number or a pair never listed, reach the end of the list, and
            // FirstOrDefault then yields null.
            return list.FirstOrDefault(x => x.Mcc == mcc.Value && x.Mnc == mnc.Value);
        }
    }
}
