/*
 * Produces random display names of the form adjective plus animal, such as "Brave Otter".
 * GetRandomAnimalName draws one index into the adjective table and one into the animal table from
 * a single shared generator. It joins the two words with a space and title-cases the result using
 * the current culture. The two word tables and the generator are static, so every caller in the
 * process draws from the same sequence. No setup call is needed, because static field initializers
 * run before the class is first used. Results are not unique: the same pair can come back on
 * consecutive calls.
 */
using System;
using System.Globalization;

namespace MelveNex.Core.PrimalRoutines
{
    /// <summary>
    /// Inside the MelveNex.Core.PrimalRoutines namespace the simple name Random binds to this
    /// static class, not to System.Random, which is why the generator field below spells out
    /// System.Random in full. A file elsewhere that imports both System and this namespace and
    /// writes plain Random gets an ambiguous reference and must qualify the name. The class is
    /// static and holds no per-caller state, so its members are reached directly, as in
    /// Random.GetRandomAnimalName().
    /// </summary>
    public static class Random
    {
        /// <summary>
        /// Adjective pool for the first word of a generated name. Every entry is written in
        /// lowercase, which matters for the title-casing step: ToTitleCase leaves words that are
        /// entirely uppercase untouched, treating them as acronyms, so an entry typed in capitals
        /// would come out unchanged. The index is drawn uniformly over the array length, so each
        /// entry is equally likely, and adding or removing words changes both the odds and which
        /// word a given seed produces. The array must stay non-empty, since Next(0) returns 0 and
        /// indexing an empty array throws IndexOutOfRangeException.
        /// </summary>
        private static string[] adjectives = {
            "able" , "above" , "absent" , "absolute" , "abstract" , "abundant" , "academic" , "acceptable" , "accepted" , "accessible" , "accurate" , "accused" , "active" , "actual" , "acute" ,
            "added" , "additional" , "adequate" , "adjacent" , "administrative" , "adorable" , "advanced" , "adverse" , "advisory" , "aesthetic" , "afraid" , "aggregate" , "aggressive" , "agreeable" , "agreed" ,
            "agricultural" , "alert" , "alive" , "alleged" , "allied" , "alone" , "alright" , "alternative" , "amateur" , "amazing" , "ambitious" , "amused" , "ancient" , "angry" , "annoyed" , "annual" , "anonymous" ,
            "anxious" , "appalling" , "apparent" , "applicable" , "appropriate" , "arbitrary" , "architectural" , "armed" , "arrogant" , "artificial" , "artistic" , "ashamed" , "asleep" , "assistant" , "associated" ,
            "atomic" , "attractive" , "automatic" , "autonomous" , "available" , "average" , "awake" , "aware" , "awful" , "awkward" , "back" , "bad" , "balanced" , "bare" , "basic" , "beautiful" , "beneficial" , "better" ,
            "bewildered" , "big" , "binding" , "biological" , "bitter" , "bizarre" , "blank" , "blind" , "blonde" , "bloody" , "blushing" , "boiling" , "bold" , "bored" , "boring" , "bottom" , "brainy" , "brave" , "breakable" ,
            "breezy" , "brief" , "bright" , "brilliant" , "broad" , "broken" , "bumpy" , "burning" , "busy" , "calm" , "capable" , "capitalist" , "careful" , "casual" , "causal" , "cautious" , "central" , "certain" , "changing" ,
            "characteristic" , "charming" , "cheap" , "cheerful" , "chemical" , "chief" , "chilly" , "chosen" , "christian" , "chronic" , "chubby" , "circular" , "civic" , "civil" , "civilian" , "classic" , "classical" ,
            "clean" , "clear" , "clever" , "clinical" , "close" , "closed" , "cloudy" , "clumsy" , "coastal" , "cognitive" , "coherent" , "cold" , "collective" , "colonial" , "colorful" , "colossal" , "coloured" , "colourful" ,
            "combative" , "combined" , "comfortable" , "coming" , "commercial" , "common" , "communist" , "compact" , "comparable" , "comparative" , "compatible" , "competent" , "competitive" , "complete" , "complex" , "complicated" ,
            "comprehensive" , "compulsory" , "conceptual" , "concerned" , "concrete" , "condemned" , "confident" , "confidential" , "confused" , "conscious" , "conservation" , "conservative" , "considerable" , "consistent" , "constant" , "constitutional" ,
            "contemporary" , "content" , "continental" , "continued" , "continuing" , "continuous" , "controlled" , "controversial" , "convenient" , "conventional" , "convinced" , "convincing" , "cooing" , "cool" , "cooperative" , "corporate" , "correct" , "corresponding" , "costly" , "courageous" , "crazy" , "creative" , "creepy" , "criminal" , "critical" , "crooked" ,
            "crowded" , "crucial" , "crude" , "cruel" , "cuddly" , "cultural" , "curious" , "curly" , "current" , "curved" , "cute" , "daily" , "damaged" , "damp" , "dangerous" , "dark" , "dead" ,
            "deaf" , "deafening" , "dear" , "decent" , "decisive" , "deep" , "defeated" , "defensive" , "defiant" , "definite" , "deliberate" , "delicate" , "delicious" , "delighted" , "delightful" , "democratic" , "dependent" , "depressed" , "desirable" , "desperate" , "detailed" ,
            "determined" , "developed" , "developing" , "devoted" , "different" , "difficult" , "digital" , "diplomatic" , "direct" , "dirty" , "disabled" , "disappointed" , "disastrous" , "disciplinary" , "disgusted" , "distant" , "distinct" , "distinctive" ,
            "distinguished" , "disturbed" , "disturbing" , "diverse" , "divine" , "dizzy" , "domestic" , "dominant" , "double" , "doubtful" , "drab" , "dramatic" , "dreadful" , "driving" , "drunk" , "dry" , "dual" , "due" , "dull" , "dusty" ,
            "dutch" , "dying" , "dynamic" , "eager" , "early" , "eastern" , "easy" , "economic" , "educational" , "eerie" , "effective" , "efficient" , "elaborate" , "elated" , "elderly" , "eldest" , "electoral" , "electric" , "electrical" ,
            "electronic" , "elegant" , "eligible" , "embarrassed" , "embarrassing" , "emotional" , "empirical" , "empty" , "enchanting" , "encouraging" , "endless" , "energetic" , "enormous" , "enthusiastic" , "entire" , "entitled" , "envious" , "environmental" ,
            "equal" , "equivalent" , "essential" , "established" , "estimated" , "ethical" , "ethnic" , "eventual" , "everyday" , "evident" , "evil" , "evolutionary" , "exact" , "excellent" , "exceptional" , "excess" , "excessive" , "excited" , "exciting" ,
            "exclusive" , "existing" , "exotic" , "expected" , "expensive" , "experienced" , "experimental" , "explicit" , "extended" , "extensive" , "external" , "extra" , "extraordinary" , "extreme" , "exuberant" , "faint" , "fair" , "faithful" , "familiar" ,
            "famous" , "fancy" , "fantastic" , "far" , "fascinating" , "fashionable" , "fast" , "fat" , "fatal" , "favourable" , "favourite" , "federal" , "fellow" , "female" , "feminist" , "few" , "fierce" , "filthy" , "final" , "financial" , "fine" , "firm" ,
            "fiscal" , "fit" , "fixed" , "flaky" , "flat" , "flexible" , "fluffy" , "fluttering" , "flying" , "following" , "fond" , "foolish" , "foreign" , "formal" , "formidable" , "forthcoming" , "fortunate" , "forward" , "fragile" , "frail" , "frantic" , "free" , "frequent" ,
            "fresh" , "friendly" , "frightened" , "front" , "frozen" , "full" , "fun" , "functional" , "fundamental" , "funny" , "furious" , "future" , "fuzzy" , "gastric" , "gay" , "general" , "generous" , "genetic" , "gentle" , "genuine" , "geographical" , "giant" , "gigantic" ,
            "given" , "glad" , "glamorous" , "gleaming" , "global" , "glorious" , "golden" , "good" , "gorgeous" , "gothic" , "governing" , "graceful" , "gradual" , "grand" , "grateful" , "greasy" , "great" , "grieving" , "grim" , "gross" , "grotesque" , "growing" ,
            "grubby" , "grumpy" , "guilty" , "handicapped" , "handsome" , "happy" , "hard" , "harsh" , "head" , "healthy" , "heavy" , "helpful" , "helpless" , "hidden" , "high" , "hilarious" , "hissing" , "historic" , "historical" , "hollow" , "holy" ,
            "homeless" , "homely" , "hon" , "honest" , "horizontal" , "horrible" , "hostile" , "hot" , "huge" , "human" , "hungry" , "hurt" , "hushed" , "husky" , "icy" , "ideal" , "identical" , "ideological" , "ill" , "illegal" , "imaginative" ,
            "immediate" , "immense" , "imperial" , "implicit" , "important" , "impossible" , "impressed" , "impressive" , "improved" , "inadequate" , "inappropriate" , "inc" , "inclined" , "increased" , "increasing" , "incredible" , "independent" , "indirect" ,
            "individual" , "industrial" , "inevitable" , "influential" , "informal" , "inherent" , "initial" , "injured" , "inland" , "inner" , "innocent" , "innovative" , "inquisitive" , "instant" , "institutional" , "insufficient" , "intact" , "integral" ,
            "integrated" , "intellectual" , "intelligent" , "intense" , "intensive" , "interested" , "interesting" , "interim" , "interior" , "intermediate" , "internal" , "international" , "intimate" , "invisible" , "involved" , "irrelevant" , "isolated" , "itchy" , "jealous" ,
            "jittery" , "joint" , "jolly" , "joyous" , "judicial" , "juicy" , "junior" , "just" , "keen" , "key" , "kind" , "known" , "labour" , "large" , "late" , "latin" , "lazy" , "leading" , "left" , "legal" , "legislative" , "legitimate" , "lengthy" ,
            "lesser" , "level" , "lexical" , "liable" , "liberal" , "light" , "like" , "likely" , "limited" , "linear" , "linguistic" , "liquid" , "literary" , "little" , "live" , "lively" , "living" , "local" , "logical" , "lonely" , "long" , "loose" , "lost" , "loud" , "lovely" , "low" , "loyal" , "ltd" ,
            "lucky" , "mad" , "magic" , "magnetic" , "magnificent" , "main" , "major" , "male" , "mammoth" , "managerial" , "managing" , "manual" , "many" , "marginal" , "marine" , "marked" , "married" , "marvellous" , "marxist" , "mass" , "massive" , "mathematical" , "mature" ,
            "maximum" , "mean" , "meaningful" , "mechanical" , "medical" , "medieval" , "melodic" , "melted" , "mental" , "mere" , "metropolitan" , "mid" , "middle" , "mighty" , "mild" , "military" , "miniature" , "minimal" , "minimum" , "ministerial" , "minor" , "miserable" , "misleading" ,
            "missing" , "misty" , "mixed" , "moaning" , "mobile" , "moderate" , "modern" , "modest" , "molecular" , "monetary" , "monthly" , "moral" , "motionless" , "muddy" , "multiple" , "mushy" , "musical" , "mute" , "mutual" , "mysterious" , "naked" , "narrow" , "nasty" ,
            "national" , "native" , "natural" , "naughty" , "naval" , "near" , "nearby" , "neat" , "necessary" , "negative" , "neighbouring" , "nervous" , "net" , "neutral" , "new" , "nice" , "noble" , "noisy" , "normal" , "northern" , "nosy" , "notable" , "novel" , "nuclear" ,
            "numerous" , "nursing" , "nutritious" , "nutty" , "obedient" , "objective" , "obliged" , "obnoxious" , "obvious" , "occasional" , "occupational" , "odd" , "official" , "ok" , "okay" , "old" , "olympic" , "only" , "open" , "operational" , "opposite" , "optimistic" , "oral" ,
            "ordinary" , "organic" , "organisational" , "original" , "orthodox" , "other" , "outdoor" , "outer" , "outrageous" , "outside" , "outstanding" , "overall" , "overseas" , "overwhelming" , "painful" , "pale" , "panicky" , "parallel" , "parental" , "parliamentary" ,
            "partial" , "particular" , "passing" , "passive" , "past" , "patient" , "payable" , "peaceful" , "peculiar" , "perfect" , "permanent" , "persistent" , "personal" , "petite" , "philosophical" , "physical" , "plain" , "planned" , "plastic" , "pleasant" , "pleased" ,
            "poised" , "polite" , "political" , "poor" , "popular" , "positive" , "possible" , "potential" , "powerful" , "practical" , "precious" , "precise" , "preferred" , "pregnant" , "preliminary" , "premier" , "prepared" , "present" , "presidential" , "pretty" ,
            "previous" , "prickly" , "primary" , "prime" , "primitive" , "principal" , "printed" , "prior" , "private" , "probable" , "productive" , "professional" , "profitable" , "profound" , "progressive" , "prominent" , "promising" , "proper" , "proposed" , "prospective" , "protective" ,
            "protestant" , "proud" , "provincial" , "psychiatric" , "psychological" , "public" , "puny" , "pure" , "purring" , "puzzled" , "quaint" , "qualified" , "quarrelsome" , "querulous" , "quick" , "quickest" , "quiet" , "quintessential" , "quixotic" , "racial" , "radical" , "rainy" , "random" , "rapid" ,
            "rare" , "raspy" , "rational" , "ratty" , "raw" , "ready" , "real" , "realistic" , "rear" , "reasonable" , "recent" , "reduced" , "redundant" , "regional" , "registered" , "regular" , "regulatory" , "related" , "relative" , "relaxed" , "relevant" , "reliable" , "relieved" ,
            "religious" , "reluctant" , "remaining" , "remarkable" , "remote" , "renewed" , "representative" , "repulsive" , "required" , "resident" , "residential" , "resonant" , "respectable" , "respective" , "responsible" , "resulting" , "retail" , "retired" , "revolutionary" ,
            "rich" , "ridiculous" , "right" , "rigid" , "ripe" , "rising" , "rival" , "roasted" , "robust" , "rolling" , "romantic" , "rotten" , "rough" , "round" , "royal" , "rubber" , "rude" , "ruling" , "running" , "rural" , "sacred" , "sad" , "safe" , "salty" , "satisfactory" , "satisfied" ,
            "scared" , "scary" , "scattered" , "scientific" , "scornful" , "scrawny" , "screeching" , "secondary" , "secret" , "secure" , "select" , "selected" , "selective" , "selfish" , "semantic" , "senior" , "sensible" , "sensitive" , "separate" , "serious" , "severe" ,
            "sexual" , "shaggy" , "shaky" , "shallow" , "shared" , "sharp" , "sheer" , "shiny" , "shivering" , "shocked" , "short" , "shrill" , "shy" , "sick" , "significant" , "silent" , "silky" , "silly" , "similar" , "simple" , "single" , "skilled" , "skinny"  ,
            "sleepy" , "slight" , "slim" , "slimy" , "slippery" , "slow" , "small" , "smart" , "smiling" , "smoggy" , "smooth" , "social" , "socialist" , "soft" , "solar" , "sole" , "solid" , "sophisticated" , "sore" , "sorry" , "sound" , "sour" ,
            "southern" , "soviet" , "spare" , "sparkling" , "spatial" , "special" , "specific" , "specified" , "spectacular" , "spicy" , "spiritual" , "splendid" , "spontaneous" , "sporting" , "spotless" , "spotty" , "square" , "squealing" , "stable" , "stale" , "standard" ,
            "static" , "statistical" , "statutory" , "steady" , "steep" , "sticky" , "stiff" , "still" , "stingy" , "stormy" , "straight" , "straightforward" , "strange" , "strategic" , "strict" , "striking" , "striped" , "strong" , "structural" , "stuck" , "stupid" ,
            "subjective" , "subsequent" , "substantial" , "subtle" , "successful" , "successive" , "sudden" , "sufficient" , "suitable" , "sunny" , "super" , "superb" , "superior" , "supporting" , "supposed" , "supreme" , "sure" , "surprised" , "surprising" , "surrounding" ,
            "surviving" , "suspicious" , "sweet" , "swift" , "symbolic" , "sympathetic" , "systematic" , "tall" , "tame" , "tart" , "tasteless" , "tasty" , "technical" , "technological" , "teenage" , "temporary" , "tender" , "tense" , "terrible" , "territorial" , "testy" ,
            "then" , "theoretical" , "thick" , "thin" , "thirsty" , "thorough" , "thoughtful" , "thoughtless" , "thundering" , "tight" , "tiny" , "tired" , "top" , "tory" , "total" , "tough" , "toxic" , "traditional" , "tragic" , "tremendous" , "tricky" ,
            "tropical" , "troubled" , "typical" , "ugliest" , "ugly" , "ultimate" , "unable" , "unacceptable" , "unaware" , "uncertain" , "unchanged" , "uncomfortable" , "unconscious" , "underground" , "underlying" , "unemployed" , "uneven" , "unexpected" , "unfair" , "unfortunate" , "unhappy" , "uniform" ,
            "uninterested" , "unique" , "united" , "universal" , "unknown" , "unlikely" , "unnecessary" , "unpleasant" , "unsightly" , "unusual" , "unwilling" , "upper" , "upset" , "uptight" , "urban" , "urgent" , "used" , "useful" , "useless" , "usual" , "vague" , "valid" , "valuable" ,
            "variable" , "varied" , "various" , "varying" , "vast" , "verbal" , "vertical" , "very" , "vicarious" , "vicious" , "victorious" , "violent" , "visible" , "visiting" , "visual" , "vital" , "vitreous" , "vivacious" , "vivid" , "vocal" ,
            "vocational" , "voiceless" , "voluminous" , "voluntary" , "vulnerable" , "wandering" , "warm" , "wasteful" , "watery" , "weak" , "wealthy" , "weary" , "wee" , "weekly" , "weird" , "welcome" , "well" , "western" , "wet" , "whispering" , "whole" , "wicked" , "wide" ,
            "widespread" , "wild" , "wilful" , "willing" , "willowy" , "wily" , "wise" , "wispy" , "wittering" , "witty" , "wonderful" , "wooden" , "working" , "worldwide" , "worried" , "worrying" , "worthwhile" , "worthy" , "written" , "wrong" , "xenacious" , "xenial" , "xenogeneic" ,
            "xenophobic" , "xeric" , "xerothermic" , "yabbering" , "yammering" , "yappiest" , "yappy" , "yawning" , "yearling" , "yearning" , "yeasty" , "yelling" , "yelping" , "yielding" , "yodelling" , "young" , "youngest" , "youthful" , "ytterbic" , "yucky" , "yummy" ,
            "zany" , "zealous" , "zeroth" , "zestful" , "zesty" , "zippy" , "zonal" , "zoophagous" , "zygomorphic" , "zygotic"
        };

        /// <summary>
        /// Animal pool for the second word, under the same rules as the adjective table: entries
        /// are lowercase so title-casing capitalises them, each is equally likely, and the array
        /// must not be empty. The two tables are drawn independently, so the number of distinct
        /// names is the product of their lengths, and any animal can pair with any adjective. Like
        /// the adjective table, the field is private and not readonly, so only code inside this
        /// class can replace it.
        /// </summary>
        private static string[] animalsList = new string[]
        {
            "aardvark" , "aardwolf" , "albatross" , "alligator" , "alpaca" , "amphibian" , "anaconda" , "angelfish" , "anglerfish" , "ant" , "anteater" , "antelope" , "antlion" , "ape" , "aphid" , "armadillo" , "asp" , "baboon" , "badger" ,
            "bandicoot" , "barnacle" , "barracuda" , "basilisk" , "bass" , "bat" , "bear" , "beaver" , "bedbug" , "bee" , "beetle" , "bird" , "bison" , "blackbird" , "boa" , "boar" , "bobcat" , "bobolink" , "bonobo" , "booby" , "bovid" , "bug" , "butterfly" , "buzzard" , "camel" ,
            "canid" , "canidae" , "capybara" , "cardinal" , "caribou" , "carp" , "cat" , "caterpillar" , "catfish" , "catshark" , "cattle" , "centipede" , "cephalopod" , "chameleon" , "cheetah" , "chickadee" , "chicken" , "chimpanzee" , "chinchilla" , "chipmunk" , "cicada" , "clam" ,
            "clownfish" , "cobra" , "cockroach" , "cod" , "condor" , "constrictor" , "coral" , "cougar" , "cow" , "coyote" , "crab" , "crane" , "crawdad" , "crayfish" , "cricket" , "crocodile" , "crow" , "cuckoo" , "damselfly" , "deer" , "dingo" , "dinosaur" , "dog" , "dolphin" ,
            "donkey" , "dormouse" , "dove" , "dragon" , "dragonfly" , "duck" , "eagle" , "earthworm" , "earwig" , "echidna" , "eel" , "egret" , "elephant" , "elk" , "emu" , "ermine" , "falcon" , "felidae" , "ferret" , "finch" , "firefly" , "fish" , "flamingo" , "flea" , "fly" ,
            "flyingfish" , "fowl" , "fox" , "frog" , "galliform" , "gamefowl" , "gayal" , "gazelle" , "gecko" , "gerbil" , "gibbon" , "giraffe" , "goat" , "goldfish" , "goose" , "gopher" , "gorilla" , "grasshopper" , "grouse" , "guan" , "guanaco" , "guineafowl" , "gull" , "guppy" ,
            "haddock" , "halibut" , "hamster" , "hare" , "harrier" , "hawk" , "hedgehog" , "heron" , "herring" , "hippopotamus" , "hookworm" , "hornet" , "horse" , "hoverfly" , "hummingbird" , "hyena" , "iguana" , "impala" , "jackal" , "jaguar" , "jay" , "jellyfish" , "junglefowl" ,
            "kangaroo" , "kingfisher" , "kite" , "kiwi" , "koala" , "koi" , "krill" , "ladybug" , "lamprey" , "landfowl" , "lark" , "leech" , "lemming" , "lemur" , "leopard" , "leopon" , "limpet" , "lion" , "lizard" , "llama" , "lobster" , "locust" , "loon" , "louse" , "lungfish" ,
            "lynx" , "macaw" , "mackerel" , "magpie" , "mammal" , "manatee" , "mandrill" , "marlin" , "marmoset" , "marmot" , "marsupial" , "marten" , "mastodon" , "meadowlark" , "meerkat" , "mink" , "minnow" , "mite" , "mockingbird" , "mole" , "mollusk" , "mongoose" , "monkey" ,
            "moose" , "mosquito" , "moth" , "mouse" , "mule" , "muskox" , "narwhal" , "newt" , "nightingale" , "ocelot" , "octopus" , "opossum" , "orangutan" , "orca" , "ostrich" , "otter" , "owl" , "ox" , "panda" , "panther" , "parakeet" , "parrot" , "parrotfish" , "partridge" ,
            "peacock" , "peafowl" , "pelican" , "penguin" , "perch" , "pheasant" , "pig" , "pigeon" , "pike" , "pinniped" , "piranha" , "planarian" , "platypus" , "pony" , "porcupine" , "porpoise" , "possum" , "prawn" , "primate" , "ptarmigan" , "puffin" , "puma" , "python" ,
            "quail" , "quelea" , "quokka" , "rabbit" , "raccoon" , "rat" , "rattlesnake" , "raven" , "reindeer" , "reptile" , "rhinoceros" , "roadrunner" , "rodent" , "rook" , "rooster" , "roundworm" , "sailfish" , "salamander" , "salmon" , "sawfish" , "scallop" , "scorpion" , "seahorse" ,
            "shark" , "sheep" , "shrew" , "shrimp" , "silkworm" , "silverfish" , "skink" , "skunk" , "sloth" , "slug" , "smelt" , "snail" , "snake" , "snipe" , "sole" , "sparrow" , "spider" , "spoonbill" , "squid" , "squirrel" , "starfish" , "stingray" , "stoat" , "stork" , "sturgeon" ,
            "swallow" , "swan" , "swift" , "swordfish" , "swordtail" , "tahr" , "takin" , "tapir" , "tarantula" , "tarsier" , "termite" , "tern" , "thrush" , "tick" , "tiger" , "tiglon" , "toad" , "tortoise" , "toucan" , "trout" , "tuna" , "turkey" , "turtle" , "tyrannosaurus" ,
            "unicorn" , "urial" , "vicuna" , "viper" , "vole" , "vulture" , "wallaby" , "walrus" , "warbler" , "wasp" , "weasel" , "whale" , "whippet" , "whitefish" , "wildcat" , "wildebeest" , "wildfowl" , "wolf" , "wolverine" , "wombat" , "woodpecker" , "worm" , "wren" , "xerinae" ,
            "yak" , "zebra"
        };
        /// <summary>
        /// Shared generator behind every random draw in this class, and public so other code can
        /// draw from it too. It is built with the parameterless constructor, so no seed is fixed
        /// and the run-to-run sequence is not reproducible. For repeatable names, for example in a
        /// test, assign a seeded instance such as new System.Random(42) before calling; the same
        /// seed then yields the same names in the same order. Replacing the field affects every
        /// caller, and setting it to null makes the next draw throw NullReferenceException.
        /// System.Random does not synchronise its internal state, so draws belong on one thread.
        /// </summary>
        public static System.Random SystemRandom = new System.Random();

        /// <summary>
        /// Returns a fresh two-word name on each call and keeps no record of earlier results. Each
        /// call advances the shared generator exactly twice, so any other use of SystemRandom
        /// between calls shifts which words come next. Repeats are possible: with tables of A
        /// adjectives and B animals, any particular name has a chance of 1 in A times B on each
        /// call.
        /// </summary>
        public static string GetRandomAnimalName()
        {
            // Next(n) returns an integer from 0 up to n minus 1, so passing the array length keeps
            // the index in range without further checks; for a table of 5 words the possible
            // indices are 0 to 4. The adjective is drawn before the animal, and with a seeded
            // generator that order is part of the output. Swapping these two lines would give the
            // first draw to the animal table and change every name produced for a given seed.
            var randomAdj = adjectives[SystemRandom.Next(adjectives.Length)];
            // Second draw from the same generator, bounded by the animal table's length. It does
            // not depend on which adjective was chosen, so every adjective-animal pair is
            // possible.
            var randomAnimal = animalsList[SystemRandom.Next(animalsList.Length)];
            // A single space joins the two words. ToTitleCase treats the space as a word boundary,
            // which is what makes it capitalise the animal as well as the adjective. For example,
            // "zesty" and "yak" give "zesty yak" before casing.
            var name = randomAdj + " " + randomAnimal;
            // TextInfo.ToTitleCase upper-cases the first letter of each word and lower-cases the
            // rest, so "zesty yak" becomes "Zesty Yak". The casing rules come from
            // CultureInfo.CurrentCulture, which belongs to the calling thread, so the same pair
            // can render differently per thread or machine. Under a Turkish culture, for instance,
            // lowercase i maps to a dotted capital, and "icy iguana" becomes "İcy İguana". The
            // output is therefore not stable across cultures, which matters wherever names are
            // stored or compared.
            return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(name);
        }

    }
}
