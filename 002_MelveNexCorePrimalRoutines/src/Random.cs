/*
 * Produces random text: fixed-length strings of ASCII letters and digits, and title-cased two-word
 * names joined from an adjective list and an animal list. Both methods draw from the one shared
 * SystemRandom generator. Every call advances the same state, so the values one method returns
 * depend on how many draws the other made before it. The generator and the word arrays are static
 * initializers, so nothing has to be set up before the first call.
 */
using System;
using System.Globalization;

namespace MelveNex.Core.PrimalRoutines
{
    /// <summary>
    /// Inside this namespace the class name hides System.Random, which is why the generator type is
    /// written with its full namespace on the generator field.
    /// </summary>
    public static class Random
    {
        /// <summary>
        /// Public and assignable, so replacing it with a System.Random built from a fixed seed
        /// makes both the strings and the names repeat from run to run. A replacement takes effect
        /// for both methods at once because neither keeps its own reference to the instance.
        /// </summary>
        public static System.Random SystemRandom = new System.Random();

        /// <summary>
        /// Pool of 62 candidate characters: indices 0 to 25 are uppercase, 26 to 51 lowercase and
        /// 52 to 61 digits. Each is equally likely because Next picks an index uniformly.
        /// </summary>
        private const string CHARS = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        /// <summary>
        /// Builds the string from independent draws, so characters may repeat and two calls can
        /// return the same value. A length of 0 yields an empty string, and a negative length makes
        /// the array allocation throw OverflowException.
        /// </summary>
        public static string RandomAlphanumericString(int length)
        {
            var result = new char[length];
            // Next(CHARS.Length) returns 0 to 61 with the upper bound excluded, so the index never
            // runs past the pool; for example, draws of 0, 26 and 61 give "Aa9".
            for (var i = 0; i < length; i++)
                result[i] = CHARS[SystemRandom.Next(CHARS.Length)];
            return new string(result);
        }

        /// <summary>
        /// All entries are lowercase so that ToTitleCase in GetRandomAnimalName decides the final
        /// casing. An entry written in capitals or holding a space would change the output shape,
        /// since ToTitleCase leaves all-uppercase words as they are and capitalizes every word
        /// after a space.
        /// </summary>
        private static string[] adjectives = new[]
        {
            "able", "abundant", "acceptable", "accessible", "accomplished",
            "accurate", "achievable", "active", "adaptive", "adept",
            "admirable", "adorable", "adroit", "advanced", "adventurous",
            "affable", "affectionate", "agile", "agreeable", "airy",
            "altruistic", "amazing", "ambitious", "amiable", "ample",
            "amusing", "analytical", "angelic", "animated", "appreciative",
            "ardent", "artistic", "assertive", "assiduous", "attentive",
            "auspicious", "authentic", "autonomous", "available", "balanced",
            "benevolent", "blissful", "bountiful", "brave", "breezy",
            "bright", "brilliant", "buoyant", "calm", "candid",
            "capable", "careful", "caring", "casual", "cautious",
            "celestial", "charismatic", "charming", "cheerful", "chic",
            "chipper", "civil", "classic", "clean", "clear",
            "clever", "coherent", "colorful", "comfortable", "compassionate",
            "competent", "complete", "compliant", "composed", "conscientious",
            "considerate", "consistent", "constructive", "contemplative", "content",
            "convenient", "convivial", "cooperative", "cordial", "cosmic",
            "courageous", "cozy", "creative", "credible", "cultivated",
            "curious", "daring", "dashing", "dazzling", "decent",
            "decisive", "dedicated", "deep", "deferential", "deliberate",
            "delightful", "detailed", "determined", "devoted", "diplomatic",
            "discerning", "discreet", "distinct", "distinguished", "dynamic",
            "eager", "earnest", "easygoing", "ebullient", "eclectic",
            "effective", "effervescent", "efficient", "elated", "elegant",
            "eloquent", "empathetic", "emphatic", "enchanting", "encouraging",
            "endearing", "energetic", "engaging", "enlightened", "enterprising",
            "entertaining", "enthusiastic", "equitable", "erudite", "euphoric",
            "excellent", "exciting", "exemplary", "exquisite", "extroverted",
            "exuberant", "fabulous", "fair", "familiar", "famous",
            "fantastic", "fashionable", "fastidious", "fearless", "festive",
            "fiery", "fine", "fit", "flexible", "flourishing",
            "flowing", "focused", "forgiving", "formal", "fostering",
            "fragrant", "frank", "friendly", "functional", "funny",
            "futuristic", "gallant", "generous", "genial", "gentle",
            "genuine", "giving", "glamorous", "gleeful", "glorious",
            "gorgeous", "graceful", "gracious", "grateful", "gregarious",
            "grounded", "handsome", "happy", "harmonious", "hearty",
            "helpful", "heroic", "hilarious", "honest", "honorable",
            "hopeful", "hospitable", "humorous", "idealistic", "imaginative",
            "immaculate", "impeccable", "independent", "industrious", "influential",
            "innovative", "insightful", "inspiring", "intelligent", "intuitive",
            "inventive", "jolly", "jovial", "joyful", "joyous",
            "judicious", "just", "keen", "kind", "knowledgeable",
            "lavish", "learned", "lenient", "lighthearted", "likable",
            "lively", "logical", "lovable", "luminous", "luxurious",
            "magnanimous", "majestic", "marvelous", "masterful", "measured",
            "mellow", "meticulous", "mindful", "modern", "modest",
            "motivated", "multifaceted", "neat", "neighborly", "noble",
            "nonchalant", "nurturing", "objective", "observant", "open",
            "optimistic", "orderly", "organized", "original", "outgoing",
            "passionate", "patient", "peaceful", "peerless", "perceptive",
            "persevering", "persistent", "personable", "persuasive", "playful",
            "pleasant", "polished", "polite", "popular", "positive",
            "practical", "precise", "principled", "productive", "profound",
            "prominent", "proud", "prudent", "punctual", "purposeful",
            "radiant", "realistic", "reasonable", "receptive", "refined",
            "reflective", "refreshing", "reliable", "remarkable", "resilient",
            "resolute", "resourceful", "respectful", "responsible", "responsive",
            "reverent", "savvy", "secure", "sensible", "sensitive",
            "serene", "sharp", "shining", "sincere", "skillful",
            "smart", "sociable", "sophisticated", "sparkling", "spectacular",
            "spirited", "splendid", "spontaneous", "stable", "steadfast",
            "steady", "stellar", "stimulating", "straightforward", "strategic",
            "strong", "studious", "suave", "sublime", "successful",
            "sufficient", "suitable", "sunny", "superb", "supportive",
            "surprising", "sustaining", "sweet", "sympathetic", "systematic",
            "tactful", "talented", "tasteful", "tenacious", "terrific",
            "thankful", "thoughtful", "thriving", "tidy", "timely",
            "tireless", "tranquil", "transparent", "trustworthy", "unassuming",
            "understanding", "unique", "unruffled", "upbeat", "uplifting",
            "valiant", "valuable", "venerable", "versatile", "vibrant",
            "vigilant", "vivacious", "warm", "warmhearted", "whimsical",
            "wholehearted", "wise", "witty", "wonderful", "worldly",
            "worthy", "zestful"
        };

        /// <summary>
        /// Paired with an adjective by separate index draws, so the two arrays may differ in
        /// length. The number of distinct names is adjectives.Length times animalsList.Length, and
        /// each entry added here raises that count by adjectives.Length.
        /// </summary>
        private static string[] animalsList = new[]
        {
            "aardvark", "aardwolf", "albatross", "alligator", "alpaca",
            "amphibian", "anaconda", "angelfish", "anglerfish", "ant",
            "anteater", "antelope", "antlion", "ape", "aphid",
            "armadillo", "asp", "baboon", "badger", "bandicoot",
            "barnacle", "barracuda", "basilisk", "bass", "bat",
            "bear", "beaver", "bedbug", "bee", "beetle",
            "bird", "bison", "blackbird", "boa", "boar",
            "bobcat", "bobolink", "bonobo", "booby", "bovid",
            "bug", "butterfly", "buzzard", "camel", "canid",
            "canidae", "capybara", "cardinal", "caribou", "carp",
            "cat", "caterpillar", "catfish", "catshark", "cattle",
            "centipede", "cephalopod", "chameleon", "cheetah", "chickadee",
            "chicken", "chimpanzee", "chinchilla", "chipmunk", "cicada",
            "clam", "clownfish", "cobra", "cockroach", "cod",
            "condor", "constrictor", "coral", "cougar", "cow",
            "coyote", "crab", "crane", "crawdad", "crayfish",
            "cricket", "crocodile", "crow", "cuckoo", "damselfly",
            "deer", "dingo", "dinosaur", "dog", "dolphin",
            "donkey", "dormouse", "dove", "dragon", "dragonfly",
            "duck", "eagle", "earthworm", "earwig", "echidna",
            "eel", "egret", "elephant", "elk", "emu",
            "ermine", "falcon", "felidae", "ferret", "finch",
            "firefly", "fish", "flamingo", "flea", "fly",
            "flyingfish", "fowl", "fox", "frog", "galliform",
            "gamefowl", "gayal", "gazelle", "gecko", "gerbil",
            "gibbon", "giraffe", "goat", "goldfish", "goose",
            "gopher", "gorilla", "grasshopper", "grouse", "guan",
            "guanaco", "guineafowl", "gull", "guppy", "haddock",
            "halibut", "hamster", "hare", "harrier", "hawk",
            "hedgehog", "heron", "herring", "hippopotamus", "hookworm",
            "hornet", "horse", "hoverfly", "hummingbird", "hyena",
            "iguana", "impala", "jackal", "jaguar", "jay",
            "jellyfish", "junglefowl", "kangaroo", "kingfisher", "kite",
            "kiwi", "koala", "koi", "krill", "ladybug",
            "lamprey", "landfowl", "lark", "leech", "lemming",
            "lemur", "leopard", "leopon", "limpet", "lion",
            "lizard", "llama", "lobster", "locust", "loon",
            "louse", "lungfish", "lynx", "macaw", "mackerel",
            "magpie", "mammal", "manatee", "mandrill", "marlin",
            "marmoset", "marmot", "marsupial", "marten", "mastodon",
            "meadowlark", "meerkat", "mink", "minnow", "mite",
            "mockingbird", "mole", "mollusk", "mongoose", "monkey",
            "moose", "mosquito", "moth", "mouse", "mule",
            "muskox", "narwhal", "newt", "nightingale", "ocelot",
            "octopus", "opossum", "orangutan", "orca", "ostrich",
            "otter", "owl", "ox", "panda", "panther",
            "parakeet", "parrot", "parrotfish", "partridge", "peacock",
            "peafowl", "pelican", "penguin", "perch", "pheasant",
            "pig", "pigeon", "pike", "pinniped", "piranha",
            "planarian", "platypus", "pony", "porcupine", "porpoise",
            "possum", "prawn", "primate", "ptarmigan", "puffin",
            "puma", "python", "quail", "quelea", "quokka",
            "rabbit", "raccoon", "rat", "rattlesnake", "raven",
            "reindeer", "reptile", "rhinoceros", "roadrunner", "rodent",
            "rook", "rooster", "roundworm", "sailfish", "salamander",
            "salmon", "sawfish", "scallop", "scorpion", "seahorse",
            "shark", "sheep", "shrew", "shrimp", "silkworm",
            "silverfish", "skink", "skunk", "sloth", "slug",
            "smelt", "snail", "snake", "snipe", "sole",
            "sparrow", "spider", "spoonbill", "squid", "squirrel",
            "starfish", "stingray", "stoat", "stork", "sturgeon",
            "swallow", "swan", "swift", "swordfish", "swordtail",
            "tahr", "takin", "tapir", "tarantula", "tarsier",
            "termite", "tern", "thrush", "tick", "tiger",
            "tiglon", "toad", "tortoise", "toucan", "trout",
            "tuna", "turkey", "turtle", "tyrannosaurus", "unicorn",
            "urial", "vicuna", "viper", "vole", "vulture",
            "wallaby", "walrus", "warbler", "wasp", "weasel",
            "whale", "whippet", "whitefish", "wildcat", "wildebeest",
            "wildfowl", "wolf", "wolverine", "wombat", "woodpecker",
            "worm", "wren", "xerinae", "yak", "zebra"
        };

        /// <summary>
        /// Picks one adjective and one animal independently, so repeats are expected across calls
        /// and this method performs no uniqueness check.
        /// </summary>
        public static string GetRandomAnimalName()
        {
            // The adjective is drawn before the animal; with a seeded SystemRandom, swapping these
            // two draws changes which names a given seed produces.
            var adj = adjectives[SystemRandom.Next(adjectives.Length)];
            // animalsList.Length is the exclusive upper bound, so every index from 0 to the last
            // entry can be chosen and none beyond it.
            var animal = animalsList[SystemRandom.Next(animalsList.Length)];

            // Joining with a single space makes ToTitleCase treat the two parts as separate words,
            // e.g. "agile" and "otter" become "agile otter".
            var combo = adj + " " + animal;
            // Capitalizes the first letter of each word using the current thread culture's casing
            // rules, turning "agile otter" into "Agile Otter". Since the culture is read at call
            // time, the same draw can be cased differently under different cultures.
            return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(combo);
        }
    }
}
