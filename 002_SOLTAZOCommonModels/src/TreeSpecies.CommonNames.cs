/*
 * Turns plant codes into display text and stores per-species numeric data. A code maps to its
 * common name through a fixed switch, and to the name of its enum member through a dictionary that
 * reflection builds once, before the class is first used. The two lookups are independent: neither
 * calls the other. Coefficient arrays are stored per TreeSpecies in a dictionary subclass that can
 * also be searched by text, first against each species directly and then against a parsed plant
 * code. A species group pairs a name fixed at construction with a list that starts empty and is
 * filled by whoever holds the group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SOLTAZO.CommonModels
{
    public partial class TreeSpecies: IComparable<TreeSpecies>, IEqualityComparer<TreeSpecies>, IEquatable<TreeSpecies>
    {
        /// <summary>
        /// Returns the common name shown for a plant code by matching the enum value against a
        /// fixed set of case labels. No work is done beyond the switch: nothing is cached or
        /// localized, and the literal is returned exactly as written, capitalization included. For
        /// example, ABBA gives "balsam fir" in lower case, while ABAM gives "Pacific silver fir"
        /// with capitals. Any value without a case label, including an integer cast to PlantCodes
        /// that no member declares, falls through to the default "Unknown".
        /// </summary>
        public static string GetCommonName(PlantCodes code)
        {
            // C# rejects two case labels with the same constant value, so each case below covers a
            // distinct underlying value. If two enum members share a value, only one of them can
            // appear here. The cases are listed in the text order of the code names. That order is
            // only for reading: a new case can go anywhere without changing the results.
            switch (code)
            {
                // The first three codes, whose names begin with an underscore, return generic
                // descriptions rather than the name of a single species.
                case PlantCodes._TB: return "Broadleaf tree";
                case PlantCodes._TE: return "Evergreen tree";
                // "Unknown tree" differs from the default "Unknown", so a caller can tell this
                // code apart from a value that has no case at all.
                case PlantCodes._TREE: return "Unknown tree";
                case PlantCodes.ABAM: return "Pacific silver fir";
                case PlantCodes.ABBA: return "balsam fir";
                case PlantCodes.ABBR: return "Santa Lucia or bristlecone fir";
                case PlantCodes.ABCO: return "white fir";
                case PlantCodes.ABFR: return "Fraser fir";
                case PlantCodes.ABGR: return "grand fir";
                // Entries whose text ends in "spp." stand for a group of species rather than one
                // species, next to the codes for the individual members.
                case PlantCodes.ABIES: return "fir spp.";
                case PlantCodes.ABLA: return "subalpine fir";
                case PlantCodes.ABLAA: return "corkbark fir";
                case PlantCodes.ABMA: return "California red fir";
                case PlantCodes.ABPR: return "noble fir";
                case PlantCodes.ABSH: return "Shasta red fir";
                case PlantCodes.ACACI: return "acacia spp.";
                // Codes that differ only by a trailing digit are separate values with unrelated
                // names. For example, ACSA2 gives "silver maple" and ACSA3 gives "sugar maple", so
                // an edit must keep every digit exact.
                case PlantCodes.ACBA3: return "Florida maple";
                case PlantCodes.ACER: return "maple spp.";
                case PlantCodes.ACFA: return "sweet acacia";
                case PlantCodes.ACGL: return "Rocky Mountain maple";
                case PlantCodes.ACGR: return "catclaw acacia";
                case PlantCodes.ACGR3: return "bigtooth maple";
                case PlantCodes.ACLE: return "chalk maple";
                case PlantCodes.ACMA3: return "bigleaf maple";
                case PlantCodes.ACNE2: return "boxelder";
                case PlantCodes.ACNI5: return "black maple";
                case PlantCodes.ACPE: return "striped maple";
                case PlantCodes.ACPL: return "Norway maple";
                case PlantCodes.ACRU: return "red maple";
                case PlantCodes.ACSA2: return "silver maple";
                case PlantCodes.ACSA3: return "sugar maple";
                case PlantCodes.ACSP2: return "mountain maple";
                // Several names hold two alternatives separated by a comma. Any output that splits
                // text on commas, such as a CSV writer, has to quote these values.
                case PlantCodes.ACWR4: return "Everglades palm, paurotis-palm";
                case PlantCodes.AECA: return "California buckeye";
                case PlantCodes.AEFL: return "yellow buckeye";
                case PlantCodes.AEGL: return "Ohio buckeye";
                case PlantCodes.AEGLA: return "Texas buckeye";
                case PlantCodes.AEPA: return "red buckeye";
                case PlantCodes.AESCU: return "buckeye, horsechestnut spp.";
                case PlantCodes.AESY: return "painted buckeye";
                case PlantCodes.AIAL: return "ailanthus";
                case PlantCodes.ALGL2: return "European alder";
                case PlantCodes.ALJU: return "mimosa, silktree";
                case PlantCodes.ALNUS: return "alder spp.";
                case PlantCodes.ALOB2: return "Arizona alder";
                case PlantCodes.ALRH2: return "white alder";
                case PlantCodes.ALRU2: return "red alder";
                case PlantCodes.AMAR3: return "common serviceberry";
                case PlantCodes.AMEL: return "sea torchwood";
                case PlantCodes.AMELA: return "serviceberry spp.";
                case PlantCodes.AMSA: return "roundleaf serviceberry";
                case PlantCodes.ANGL4: return "pond-apple";
                case PlantCodes.ARAR2: return "Arizona madrone";
                case PlantCodes.ARBUT: return "madrone spp.";
                case PlantCodes.ARME: return "Pacific madrone";
                case PlantCodes.ARXA80: return "Texas madrone";
                case PlantCodes.ASTR: return "pawpaw";
                case PlantCodes.AVGE: return "black-mangrove";
                case PlantCodes.BEAL2: return "yellow birch";
                case PlantCodes.BELE: return "sweet birch";
                case PlantCodes.BENI: return "river birch";
                case PlantCodes.BEOC2: return "water birch";
                case PlantCodes.BEPA: return "paper birch";
                case PlantCodes.BEPO: return "gray birch";
                case PlantCodes.BETUL: return "birch spp.";
                case PlantCodes.BEUB: return "Virginia roundleaf birch";
                case PlantCodes.BEUT: return "northwestern paper birch";
                case PlantCodes.BUSI: return "gumbo limbo";
                case PlantCodes.CAAL27: return "mockernut hickory";
                case PlantCodes.CAAQ2: return "water hickory";
                case PlantCodes.CABI8: return "southern catalpa";
                case PlantCodes.CACA18: return "American hornbeam, musclewood";
                case PlantCodes.CACA38: return "southern shagbark hickory";
                case PlantCodes.CACO15: return "bitternut hickory";
                case PlantCodes.CADE12: return "American chestnut";
                case PlantCodes.CADE27: return "incense-cedar";
                case PlantCodes.CAFL6: return "scrub hickory";
                // In text order CAGL11 sorts before CAGL8, which is why the list places it first.
                // The cases are not in numeric order.
                case PlantCodes.CAGL11: return "gray sheoak";
                case PlantCodes.CAGL8: return "pignut hickory";
                case PlantCodes.CAIL2: return "pecan";
                case PlantCodes.CALA21: return "shellbark hickory";
                case PlantCodes.CALE28: return "belah";
                case PlantCodes.CAMO83: return "Chinese chestnut";
                case PlantCodes.CAMY: return "nutmeg hickory";
                case PlantCodes.CAOV2: return "shagbark hickory";
                case PlantCodes.CAOV3: return "red hickory";
                case PlantCodes.CAPA24: return "sand hickory";
                case PlantCodes.CAPU9: return "Allegheny chinkapin";
                case PlantCodes.CAPUO: return "Ozark chinkapin";
                case PlantCodes.CARYA: return "hickory spp.";
                case PlantCodes.CASP8: return "northern catalpa";
                case PlantCodes.CASTA: return "chestnut spp.";
                case PlantCodes.CASUA: return "sheoak spp.";
                case PlantCodes.CATAL: return "catalpa spp.";
                case PlantCodes.CATE9: return "black hickory";
                case PlantCodes.CECA4: return "eastern redbud";
                case PlantCodes.CELA: return "sugarberry";
                case PlantCodes.CELAR: return "netleaf hackberry";
                case PlantCodes.CELE3: return "curlleaf mountain-mahogany";
                case PlantCodes.CELTI: return "hackberry spp.";
                case PlantCodes.CEOC: return "hackberry";
                case PlantCodes.CHAMA4: return "white-cedar spp.";
                case PlantCodes.CHCHC4: return "giant chinkapin, golden chinkapin";
                case PlantCodes.CHLA: return "Port-Orford-cedar";
                case PlantCodes.CHNO: return "Alaska yellow-cedar";
                case PlantCodes.CHTH2: return "Atlantic white-cedar";
                case PlantCodes.CICA: return "camphortree";
                case PlantCodes.CIFR: return "Florida fiddlewood";
                case PlantCodes.CITRU2: return "citrus spp.";
                case PlantCodes.CLKE: return "yellowwood";
                case PlantCodes.COAR: return "Florida silver palm";
                case PlantCodes.CODI8: return "tietongue, pigeon-plum";
                case PlantCodes.COEL2: return "soldierwood";
                case PlantCodes.COER2: return "buttonwood-mangrove";
                case PlantCodes.COFL2: return "flowering dogwood";
                case PlantCodes.COHO: return "Bluewood";
                case PlantCodes.CONU: return "coconut palm";
                case PlantCodes.CONU4: return "Pacific dogwood";
                case PlantCodes.COOB2: return "smoketree";
                case PlantCodes.CORNU: return "dogwood spp.";
                case PlantCodes.COSE2: return "largeleaf geigertree";
                case PlantCodes.CRATA: return "hawthorn spp.";
                case PlantCodes.CRBR3: return "Brainerd's hawthorn";
                case PlantCodes.CRCA: return "pear hawthorn";
                case PlantCodes.CRCH: return "fireberry hawthorn";
                case PlantCodes.CRCR2: return "cockspur hawthorn";
                case PlantCodes.CRDI: return "broadleaf hawthorn";
                case PlantCodes.CRFL: return "fanleaf hawthorn";
                case PlantCodes.CRMO2: return "downy hawthorn";
                case PlantCodes.CRMO3: return "oneseed hawthorn";
                case PlantCodes.CRPE: return "scarlet hawthorn";
                case PlantCodes.CUAN4: return "carrotwood";
                case PlantCodes.CUAR: return "Arizona cypress";
                case PlantCodes.CUBA: return "Baker or Modoc cypress";
                case PlantCodes.CUFO2: return "Tecate cypress";
                case PlantCodes.CUMA: return "MacNab's cypress";
                case PlantCodes.CUMA2: return "Monterey cypress";
                case PlantCodes.CUPRE: return "cypress";
                case PlantCodes.CUSA3: return "Sargent's cypress";
                case PlantCodes.DIOSP: return "persimmon spp.";
                case PlantCodes.DITE3: return "Texas persimmon";
                case PlantCodes.DIVI5: return "common persimmon";
                case PlantCodes.EBEB: return "Blackbead ebony";
                case PlantCodes.EHAN: return "Anacua knockaway";
                case PlantCodes.ELAN: return "Russian-olive";
                case PlantCodes.EUCA2: return "river redgum";
                case PlantCodes.EUCAL: return "eucalyptus spp.";
                case PlantCodes.EUGL: return "Tasmanian bluegum";
                case PlantCodes.EUGR12: return "grand eucalyptus";
                case PlantCodes.EURH: return "red stopper";
                case PlantCodes.EURO2: return "swampmahogany";
                case PlantCodes.EXPA: return "butterbough, inkwood";
                case PlantCodes.FAGR: return "American beech";
                case PlantCodes.FIAU: return "Florida strangler fig";
                case PlantCodes.FICI: return "wild banyantree, shortleaf fig";
                case PlantCodes.FRAM2: return "white ash";
                case PlantCodes.FRAXI: return "ash spp.";
                case PlantCodes.FRCA3: return "Carolina ash";
                case PlantCodes.FRLA: return "Oregon ash";
                case PlantCodes.FRNI: return "black ash";
                case PlantCodes.FRPE: return "green ash";
                case PlantCodes.FRPR: return "pumpkin ash";
                case PlantCodes.FRQU: return "blue ash";
                case PlantCodes.FRTE: return "Texas ash";
                case PlantCodes.FRVE2: return "velvet ash";
                case PlantCodes.GIBI2: return "ginkgo, maidenhair tree";
                case PlantCodes.GLAQ: return "waterlocust";
                case PlantCodes.GLEDI: return "honeylocust spp.";
                case PlantCodes.GLTR: return "honeylocust";
                case PlantCodes.GOLA: return "loblolly-bay";
                case PlantCodes.GUDI: return "beeftree, longleaf blolly";
                case PlantCodes.GYDI: return "Kentucky coffeetree";
                case PlantCodes.HACA3: return "Carolina silverbell";
                case PlantCodes.HADI3: return "two-wing silverbell";
                case PlantCodes.HALES: return "silverbell spp.";
                case PlantCodes.HAPA2: return "little silverbell";
                case PlantCodes.HIMA2: return "manchineel";
                case PlantCodes.ILOP: return "American holly";
                case PlantCodes.JUAS: return "Ashe juniper";
                case PlantCodes.JUCA: return "southern California black walnut";
                case PlantCodes.JUCA7: return "California juniper";
                case PlantCodes.JUCI: return "butternut";
                case PlantCodes.JUCO11: return "redberry juniper";
                case PlantCodes.JUDE2: return "alligator juniper";
                case PlantCodes.JUFL: return "Drooping juniper";
                case PlantCodes.JUGLA: return "walnut spp.";
                case PlantCodes.JUHI: return "northern California black walnut";
                case PlantCodes.JUMA: return "Arizona walnut";
                case PlantCodes.JUMI: return "Texas walnut";
                case PlantCodes.JUMO: return "oneseed juniper";
                case PlantCodes.JUNI: return "black walnut";
                case PlantCodes.JUNIP: return "redcedar/juniper spp.";
                case PlantCodes.JUOC: return "western juniper";
                case PlantCodes.JUOS: return "Utah juniper";
                case PlantCodes.JUPI: return "Pinchot juniper";
                case PlantCodes.JUSC2: return "Rocky Mountain juniper";
                case PlantCodes.JUVI: return "eastern redcedar";
                case PlantCodes.JUVIS: return "southern redcedar";
                // The parenthetical is part of the returned text, so callers that display or
                // compare names see "(native)" as well.
                case PlantCodes.LALA: return "tamarack (native)";
                case PlantCodes.LALY: return "subalpine larch";
                case PlantCodes.LAOC: return "western larch";
                case PlantCodes.LARA2: return "white-mangrove";
                case PlantCodes.LARIX: return "larch spp.";
                case PlantCodes.LEPU3: return "Great leucaene";
                case PlantCodes.LIDE3: return "tanoak";
                case PlantCodes.LIST2: return "sweetgum";
                case PlantCodes.LITU: return "yellow-poplar";
                case PlantCodes.LYLA3: return "false tamarind";
                case PlantCodes.MAAC: return "cucumbertree";
                case PlantCodes.MAAN3: return "southern crab apple";
                case PlantCodes.MACO5: return "sweet crab apple";
                case PlantCodes.MAFR: return "mountain or Fraser magnolia";
                case PlantCodes.MAFU: return "Oregon crab apple";
                case PlantCodes.MAGNO: return "magnolia spp.";
                case PlantCodes.MAGR4: return "southern magnolia";
                case PlantCodes.MAIN3: return "mango";
                case PlantCodes.MAIO: return "prairie crab apple";
                case PlantCodes.MALUS: return "apple spp.";
                case PlantCodes.MAMA2: return "bigleaf magnolia";
                case PlantCodes.MAPO: return "Osage-orange";
                case PlantCodes.MAPY: return "pyramid magnolia";
                case PlantCodes.MATR: return "umbrella magnolia";
                case PlantCodes.MAVI2: return "sweetbay";
                case PlantCodes.MEAZ: return "chinaberry";
                case PlantCodes.MEQU: return "melaleuca";
                case PlantCodes.METO3: return "Florida poisontree";
                case PlantCodes.MOAL: return "white mulberry";
                case PlantCodes.MOMI: return "Texas mulberry";
                case PlantCodes.MONI: return "black mulberry";
                case PlantCodes.MORU2: return "red mulberry";
                case PlantCodes.MORUS: return "mulberry spp.";
                case PlantCodes.NYAQ2: return "water tupelo";
                case PlantCodes.NYBI: return "swamp tupelo";
                case PlantCodes.NYOG: return "Ogeechee tupelo";
                case PlantCodes.NYSSA: return "tupelo spp.";
                case PlantCodes.NYSY: return "blackgum";
                case PlantCodes.OLTE: return "desert ironwood";
                case PlantCodes.OSVI: return "eastern hophornbeam";
                case PlantCodes.OXAR: return "sourwood";
                case PlantCodes.PATO2: return "paulownia, empress-tree";
                case PlantCodes.PEBO: return "redbay";
                case PlantCodes.PERSE: return "bay spp.";
                case PlantCodes.PIAB: return "Norway spruce";
                case PlantCodes.PIAL: return "whitebark pine";
                case PlantCodes.PIAR: return "Rocky Mountain bristlecone pine";
                case PlantCodes.PIAR5: return "Arizona pine";
                case PlantCodes.PIAT: return "knobcone pine";
                case PlantCodes.PIBA: return "foxtail pine";
                case PlantCodes.PIBA2: return "jack pine";
                case PlantCodes.PIBR: return "Brewer spruce";
                // PICE, PICEA, PICO and PICO3 begin alike but map to a pine, the spruce group,
                // another pine and a third pine. Matching on a prefix of the code would mix them
                // up.
                case PlantCodes.PICE: return "Mexican pinyon pine";
                case PlantCodes.PICEA: return "spruce spp.";
                case PlantCodes.PICL: return "sand pine";
                case PlantCodes.PICO: return "lodgepole pine";
                case PlantCodes.PICO3: return "Coulter pine";
                case PlantCodes.PIDI3: return "border pinyon";
                case PlantCodes.PIEC2: return "shortleaf pine";
                case PlantCodes.PIED: return "common or two-needle pinyon";
                case PlantCodes.PIEL: return "slash pine";
                case PlantCodes.PIELE2: return "Honduras pine";
                case PlantCodes.PIEN: return "Engelmann spruce";
                case PlantCodes.PIEN2: return "Apache pine";
                case PlantCodes.PIFL2: return "limber pine";
                case PlantCodes.PIGL: return "white spruce";
                case PlantCodes.PIGL2: return "spruce pine";
                case PlantCodes.PIJE: return "Jeffrey pine";
                case PlantCodes.PILA: return "sugar pine";
                case PlantCodes.PILE: return "Chihuahua pine";
                case PlantCodes.PILO: return "Great Basin bristlecone pine";
                case PlantCodes.PIMA: return "black spruce";
                case PlantCodes.PIMO: return "singleleaf pinyon";
                case PlantCodes.PIMO3: return "western white pine";
                case PlantCodes.PIMOF: return "Arizona pinyon pine";
                case PlantCodes.PIMU: return "bishop pine";
                case PlantCodes.PINI: return "Austrian pine";
                case PlantCodes.PINUS: return "pine spp.";
                case PlantCodes.PIPA2: return "longleaf pine";
                case PlantCodes.PIPI3: return "fishpoison tree";
                case PlantCodes.PIPO: return "ponderosa pine";
                case PlantCodes.PIPU: return "blue spruce";
                case PlantCodes.PIPU5: return "Table Mountain pine";
                case PlantCodes.PIQU: return "four-leaf or Parry pinyon pine";
                case PlantCodes.PIRA2: return "Monterey pine";
                case PlantCodes.PIRE: return "red pine";
                case PlantCodes.PIRE5: return "Papershell pinyon pine";
                case PlantCodes.PIRI: return "pitch pine";
                case PlantCodes.PIRU: return "red spruce";
                case PlantCodes.PISA2: return "gray or California foothill pine";
                case PlantCodes.PISE: return "pond pine";
                case PlantCodes.PISI: return "Sitka spruce";
                case PlantCodes.PIST: return "eastern white pine";
                case PlantCodes.PIST3: return "southwestern white pine";
                case PlantCodes.PISY: return "Scotch pine";
                case PlantCodes.PITA: return "loblolly pine";
                case PlantCodes.PITO: return "Torrey pine";
                case PlantCodes.PIVI2: return "Virginia pine";
                case PlantCodes.PIWA: return "Washoe pine";
                case PlantCodes.PLAQ: return "water-elm, planertree";
                case PlantCodes.PLATA: return "sycamore spp.";
                case PlantCodes.PLOC: return "American sycamore";
                case PlantCodes.PLRA: return "California sycamore";
                case PlantCodes.PLWR2: return "Arizona sycamore";
                case PlantCodes.POAL7: return "silver poplar";
                case PlantCodes.POAN3: return "narrowleaf cottonwood";
                case PlantCodes.POBA2: return "balsam poplar";
                case PlantCodes.POBAT: return "black cottonwood";
                case PlantCodes.PODE3: return "eastern cottonwood";
                case PlantCodes.PODEM: return "plains cottonwood";
                case PlantCodes.POFR2: return "Fremont cottonwood";
                case PlantCodes.POGR4: return "bigtooth aspen";
                case PlantCodes.POHE4: return "swamp cottonwood";
                case PlantCodes.PONI: return "Lombardy poplar";
                case PlantCodes.POPUL: return "cottonwood and poplar spp.";
                case PlantCodes.POTR5: return "quaking aspen";
                case PlantCodes.PRAL5: return "Allegheny plum";
                case PlantCodes.PRAM: return "American plum";
                case PlantCodes.PRAN3: return "Chickasaw plum";
                case PlantCodes.PRAV: return "sweet cherry, domesticated";
                case PlantCodes.PRCE: return "sour cherry, domesticated";
                case PlantCodes.PRDO: return "European plum, domesticated";
                case PlantCodes.PREM: return "bitter cherry";
                case PlantCodes.PRGL2: return "honey mesquite";
                case PlantCodes.PRMA: return "Mahaleb cherry, domesticated";
                case PlantCodes.PRNI: return "Canada plum";
                case PlantCodes.PROSO: return "mesquite spp.";
                case PlantCodes.PRPE2: return "pin cherry";
                case PlantCodes.PRPE3: return "peach";
                case PlantCodes.PRPU: return "screwbean mesquite";
                case PlantCodes.PRSE2: return "black cherry";
                case PlantCodes.PRUNU: return "cherry and plum spp.";
                case PlantCodes.PRVE: return "velvet mesquite";
                case PlantCodes.PRVI: return "chokecherry";
                case PlantCodes.PSEUD7: return "Douglas-fir spp.";
                case PlantCodes.PSMA: return "bigcone Douglas-fir";
                case PlantCodes.PSME: return "Douglas-fir";
                case PlantCodes.QUAG: return "California live oak";
                case PlantCodes.QUAL: return "white oak";
                case PlantCodes.QUAR: return "Arizona white oak";
                case PlantCodes.QUBI: return "swamp white oak";
                case PlantCodes.QUCH2: return "canyon live oak";
                case PlantCodes.QUCO2: return "scarlet oak";
                case PlantCodes.QUDO: return "blue oak";
                case PlantCodes.QUEL: return "northern pin oak";
                case PlantCodes.QUEM: return "Emory oak";
                case PlantCodes.QUEN: return "Engelmann oak";
                // The returned text is used exactly as written here, so any code that compares it
                // with other names must match this literal precisely.
                case PlantCodes.QUERC: return "oak spp";
                case PlantCodes.QUFA: return "southern red oak";
                case PlantCodes.QUGA: return "Gambel oak";
                case PlantCodes.QUGA4: return "Oregon white oak";
                case PlantCodes.QUGR: return "Chisos oak";
                case PlantCodes.QUGR3: return "gray oak";
                case PlantCodes.QUHY: return "silverleaf oak";
                case PlantCodes.QUIL: return "scrub oak";
                case PlantCodes.QUIM: return "shingle oak";
                case PlantCodes.QUIN: return "bluejack oak";
                case PlantCodes.QUKE: return "California black oak";
                case PlantCodes.QULA2: return "turkey oak";
                case PlantCodes.QULA3: return "laurel oak";
                case PlantCodes.QULO: return "California white oak";
                case PlantCodes.QULY: return "overcup oak";
                case PlantCodes.QUMA2: return "bur oak";
                case PlantCodes.QUMA3: return "blackjack oak";
                case PlantCodes.QUMA6: return "dwarf post oak";
                case PlantCodes.QUMI: return "swamp chestnut oak";
                case PlantCodes.QUMI2: return "dwarf live oak";
                case PlantCodes.QUMU: return "chinkapin oak";
                case PlantCodes.QUNI: return "water oak";
                case PlantCodes.QUOB: return "Mexican blue oak";
                case PlantCodes.QUOG: return "Oglethorpe oak";
                case PlantCodes.QUPA2: return "pin oak";
                case PlantCodes.QUPA5: return "cherrybark oak";
                case PlantCodes.QUPH: return "willow oak";
                case PlantCodes.QUPR: return "dwarf chinkapin oak";
                case PlantCodes.QUPR2: return "chestnut oak";
                case PlantCodes.QURU: return "northern red oak";
                case PlantCodes.QURU4: return "netleaf oak";
                case PlantCodes.QUSH: return "Shumard oak";
                case PlantCodes.QUSI2: return "Delta post oak";
                case PlantCodes.QUSIS: return "Durand oak";
                case PlantCodes.QUST: return "post oak";
                case PlantCodes.QUTE: return "Texas red oak";
                case PlantCodes.QUVE: return "black oak";
                case PlantCodes.QUVI: return "live oak";
                case PlantCodes.QUWI2: return "interior live oak";
                case PlantCodes.RHMA2: return "American mangrove";
                case PlantCodes.RONE: return "New Mexico locust";
                case PlantCodes.ROPS: return "black locust";
                case PlantCodes.ROYST: return "royal palm spp.";
                case PlantCodes.SAAL2: return "white willow";
                case PlantCodes.SAAL5: return "sassafras";
                case PlantCodes.SAAM2: return "peachleaf willow";
                case PlantCodes.SABE2: return "Bebb willow";
                case PlantCodes.SABO: return "Bonpland willow";
                case PlantCodes.SACA5: return "coastal plain willow";
                case PlantCodes.SALIX: return "willow spp.";
                case PlantCodes.SAME8: return "Mexican palmetto";
                case PlantCodes.SANI: return "black willow";
                case PlantCodes.SAPA: return "cabbage palmetto";
                case PlantCodes.SAPY: return "balsam willow";
                case PlantCodes.SASAD: return "western soapberry";
                case PlantCodes.SASC: return "Scouler's willow";
                case PlantCodes.SASE10: return "weeping willow";
                case PlantCodes.SCAC2: return "octopus tree, schefflera";
                case PlantCodes.SEGI2: return "giant sequoia";
                case PlantCodes.SESE3: return "redwood";
                case PlantCodes.SIFO: return "false mastic";
                case PlantCodes.SIGL3: return "paradisetree";
                case PlantCodes.SILAL3: return "chittamwood, gum bumelia";
                case PlantCodes.SISA6: return "white bully, willow bustic";
                case PlantCodes.SOAF: return "Texas sophora";
                case PlantCodes.SOAM3: return "American mountain-ash";
                case PlantCodes.SOAU: return "European mountain-ash";
                case PlantCodes.SODE3: return "northern mountain-ash";
                case PlantCodes.SORBU: return "mountain-ash spp.";
                case PlantCodes.SWMA2: return "West Indian mahogany";
                case PlantCodes.SYCU: return "Java plum";
                case PlantCodes.TAAS: return "pondcypress";
                case PlantCodes.TABR2: return "Pacific yew";
                case PlantCodes.TADI2: return "baldcypress";
                case PlantCodes.TAFL: return "Florida yew";
                case PlantCodes.TAIN2: return "tamarind";
                case PlantCodes.TAMAR2: return "saltcedar";
                case PlantCodes.TAMU: return "Montezuma baldcypress";
                case PlantCodes.TAXOD: return "baldcypress spp.";
                case PlantCodes.TAXUS: return "yew spp.";
                case PlantCodes.THMO4: return "key thatch palm";
                case PlantCodes.THOC2: return "northern white-cedar";
                case PlantCodes.THPL: return "western redcedar";
                case PlantCodes.THRA2: return "Florida thatch palm";
                case PlantCodes.THUJA: return "thuja spp.";
                case PlantCodes.TIAM: return "American basswood";
                case PlantCodes.TIAMC: return "Carolina basswood";
                case PlantCodes.TIAMH: return "white basswood";
                case PlantCodes.TILIA: return "basswood spp.";
                // The torreya names carry a parenthetical that is part of the returned text, the
                // same as elsewhere in this switch.
                case PlantCodes.TOCA: return "California torreya (nutmeg)";
                case PlantCodes.TORRE: return "torreya (nutmeg) spp.";
                case PlantCodes.TOTA: return "Florida torreya (nutmeg)";
                case PlantCodes.TRSE6: return "Chinese tallowtree";
                case PlantCodes.TSCA: return "eastern hemlock";
                case PlantCodes.TSCA2: return "Carolina hemlock";
                case PlantCodes.TSHE: return "western hemlock";
                case PlantCodes.TSME: return "mountain hemlock";
                case PlantCodes.TSUGA: return "hemlock spp.";
                case PlantCodes.ULAL: return "winged elm";
                case PlantCodes.ULAM: return "American elm";
                case PlantCodes.ULCR: return "cedar elm";
                case PlantCodes.ULMUS: return "elm spp.";
                case PlantCodes.ULPU: return "Siberian elm";
                case PlantCodes.ULRU: return "slippery elm";
                case PlantCodes.ULSE: return "September elm";
                case PlantCodes.ULTH: return "rock elm";
                case PlantCodes.UMCA: return "California-laurel";
                case PlantCodes.VEFO: return "tungoil tree";
                case PlantCodes.YUBR: return "Joshua tree";
                // Reached for every value that has no label above. Because the result is a plain
                // string, callers cannot tell an unlisted value from a listed one by type, only by
                // comparing the text with "Unknown".
                default: return "Unknown";
            }
        }

        /// <summary>
        /// Built once when the type is initialized. Requesting only public static fields of the
        /// enum returns just its declared members. Each field's value is read with a null target,
        /// because static fields need no instance. GroupBy collapses members that share one value
        /// into a single group, so ToDictionary gets one key per value instead of throwing on
        /// duplicate keys. For example, two members both equal to 5 form one group, and the name
        /// stored is the first in the order GetFields returns them.
        /// </summary>
        private static readonly Dictionary<PlantCodes, string> plantCodeNames = typeof(PlantCodes).GetFields(BindingFlags.Public | BindingFlags.Static)
            .GroupBy(f => (PlantCodes)f.GetValue(null)).ToDictionary(g => g.Key, g => g.First().Name);

        /// <summary>
        /// Gets the USDA symbol of a plant code: the first name PlantCodes gives its value; the names the variants use
        /// for the same species follow it.
        /// </summary>
        public static string GetPlantCodeName(PlantCodes code)
        {
            // A value with no declared member has no entry in the dictionary, so it falls back to
            // the enum's own ToString() rather than failing.
            return plantCodeNames.TryGetValue(code, out var name) ? name : code.ToString();
        }
    }

    /// <summary>
    /// Maps each species to its array of model coefficients. No comparer is passed to the base
    /// dictionary, so lookups keyed by TreeSpecies use the default comparer, which relies on
    /// TreeSpecies' own IEquatable equality. The string indexer and the params Add below are the
    /// only additions to the dictionary.
    /// </summary>
    public sealed class TreeSpeciesCoefficients : Dictionary<TreeSpecies, double[]>
    {
        /// <summary>
        /// Creates an empty map with the dictionary's default capacity.
        /// </summary>
        public TreeSpeciesCoefficients()
            : base()
        {
        }

        /// <summary>
        /// The capacity only presizes the dictionary to hold that many species before it has to
        /// grow. It does not cap the number of entries, and a negative value makes the base
        /// dictionary throw ArgumentOutOfRangeException.
        /// </summary>
        public TreeSpeciesCoefficients(int initialSpeciesCapacity)
            : base(initialSpeciesCapacity)
        {
        }

        /// <summary>
        /// Looks up coefficients by text instead of by a TreeSpecies key. Unlike the TreeSpecies
        /// indexer, which hashes, this scans every key, up to twice, so each call costs time in
        /// proportion to the number of species. It returns the stored array itself, not a copy, so
        /// writing into the result changes the stored coefficients. It has no setter; entries are
        /// added with Add.
        /// </summary>
        public double[] this[string key]
        {
            get
            {
                // First pass: compares each species directly with the raw text. The first key that
                // matches, in the dictionary's enumeration order, wins.
                foreach (var recognizedSpecies in this.Keys)
                {
                    if (recognizedSpecies.Equals(key)) { return base[recognizedSpecies]; }
                }

                // The text is parsed only after the direct comparison finds nothing, so a miss
                // costs both a parse and a second full scan of the keys.
                var otherKeyCode = TreeSpecies.ParsePlantCode(key);
                foreach (var recognizedSpecies in Keys)
                {
                    // Second pass: compares each species with the parsed code, which lets text
                    // that fails the direct comparison still find its species through the plant
                    // code.
                    if (recognizedSpecies == otherKeyCode) { return base[recognizedSpecies]; }
                }

                // Reached only when neither pass matches. The message includes the text that was
                // asked for, to help trace which species parameter is missing.
                throw new KeyNotFoundException($"Failed to locate species key '{key}' in species parameters.");
            }
        }

        /// <summary>
        /// Lets the coefficients be written inline. For example, Add(species, 0.5, 1.2, -0.03)
        /// stores a three-element array, and a collection initializer entry such as { species, 0.5,
        /// 1.2 } resolves here as well. Passing no values stores an empty array. If an existing
        /// array is passed directly, that same array is stored, so later changes to it show through
        /// lookups.
        /// </summary>
        public void Add(TreeSpecies key, params double[] parameters)
        {
            // The base Add throws ArgumentException when the species is already a key and
            // ArgumentNullException when the key is null, so each species can be added only once.
            base.Add(key, parameters);
        }
    }

    /// <summary>
    /// A named collection of species.
    /// </summary>
    public class TreeSpeciesGroup
    {
        /// <summary>
        /// Internal, so only code in the same assembly can create a group. The list is created
        /// here, so Species is never null and starts with zero members.
        /// </summary>
        internal TreeSpeciesGroup(string groupName)
        {
            Name = groupName;
            Species = new List<TreeSpecies>();
        }

        /// <summary>
        /// Set only by the constructor, so the name stays fixed for the life of the group.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The property cannot be reassigned from outside, but the list it returns can be changed,
        /// so members are added through Species.Add. Nothing here checks for duplicates or nulls.
        /// </summary>
        public List<TreeSpecies> Species { get; private set; }
    }
}
