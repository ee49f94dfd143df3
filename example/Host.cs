using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using static Example.Scenes;

namespace Example
{
    /// <summary>
    /// Unity's part: holds the scenes, runs the frames, turns typed commands into input and prints a
    /// plain text view. It adds no rule of play.
    /// </summary>
    public class Host
    {
        public const string Usage = "commands: wait SECONDS | key w|a|s|d|space | click X Y | rclick X Y | press NAME | drag FROM TO | drag FROM X Y | scene NAME | dropdown A B | type digits|phone TEXT | seed N | quit";
        readonly Dictionary<string, (TMP_InputValidator validator, string text)> inputs = new Dictionary<string, (TMP_InputValidator, string)>();

        /// <summary>A fresh world, as a new process would have it, with the Start scene loaded.</summary>
        public static Host Start(int seed)
        {
            Engine.Reset();
            foreach (var t in new[] { typeof(Singleton<GameManager>), typeof(Singleton<PoolManager>) })
                t.GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            MakePrefabs();
            Register();
            UnityEngine.Random.InitState(seed);
            SceneManager.LoadSceneAsync("Start");
            Engine.Step();
            return new Host();
        }

        public void Frames(int count) { for (int i = 0; i < count && !Engine.QuitRequested; i++) Engine.Step(); }

        public void Wait(double seconds) { Frames((int)Math.Round(seconds / 0.02)); }

        public PlayManager Play => UnityEngine.Object.FindObjectOfType<PlayManager>();

        /// <summary>Runs one command; returns the usage line when it can't, having changed nothing.</summary>
        public string Do(string line)
        {
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return Usage;
            var rest = line.Trim().Substring(words[0].Length).Trim();
            bool Num(int i, out float v) { v = 0; return words.Length > i && float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out v); }
            switch (words[0])
            {
                case "wait":
                    if (!Num(1, out var s) || s < 0) return Usage;
                    Wait(s);
                    return null;
                case "key":
                    var keys = new Dictionary<string, KeyCode> { ["w"] = KeyCode.W, ["a"] = KeyCode.A, ["s"] = KeyCode.S, ["d"] = KeyCode.D, ["space"] = KeyCode.Space };
                    if (words.Length != 2 || !keys.TryGetValue(words[1], out var key)) return Usage;
                    Engine.Press(key);
                    break;
                case "click":
                case "rclick":
                    if (words.Length != 3 || !Num(1, out var x) || !Num(2, out var y) || Camera.main == null) return Usage;
                    Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(x, y));
                    Engine.Press(words[0] == "click" ? 0 : 1);
                    break;
                case "press":
                    var button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == rest && b.enabled);
                    if (button == null) return "no active, enabled button '" + rest + "'";
                    Call(button.onClick.Invoke);
                    break;
                case "drag":
                    var slots = Play == null ? null : Get<GameObject[]>(Play, "inventory");
                    if (slots == null || !Num(1, out var from) || from < 1 || from > slots.Length || from % 1 != 0) return Usage;
                    var source = slots[(int)from - 1];
                    if (words.Length == 3 && Num(2, out var to) && to >= 1 && to <= slots.Length && to % 1 == 0)
                    {
                        Call(() => source.GetComponent<MouseClick>().OnPointerDown(Pointer(source)));
                        Call(() => source.GetComponent<MouseClick>().OnPointerUp(Pointer(slots[(int)to - 1])));
                    }
                    else if (words.Length == 4 && Num(2, out var cx) && Num(3, out var cy))
                    {
                        Call(() => source.GetComponent<MouseClick>().OnPointerDown(Pointer(source)));
                        Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(cx, cy));
                        Call(() => source.GetComponent<MouseClick>().OnPointerUp(Pointer(null)));
                    }
                    else return Usage;
                    break;
                case "scene":
                    if (words.Length != 2) return Usage;
                    try { SceneManager.LoadSceneAsync(words[1]); } catch (ArgumentException) { return Usage; }
                    break;
                case "dropdown":
                    var sample = UnityEngine.Object.FindObjectOfType<DropdownSample>();
                    if (sample == null || words.Length != 3 || !int.TryParse(words[1], out var a) || !int.TryParse(words[2], out var b2)) return Usage;
                    Get<TMP_Dropdown>(sample, "dropdownWithoutPlaceholder").value = a;
                    Get<TMP_Dropdown>(sample, "dropdownWithPlaceholder").value = b2;
                    Call(sample.OnButtonClick);
                    break;
                case "type":
                    if (UnityEngine.Object.FindObjectOfType<DropdownSample>() == null || words.Length != 3 || (words[1] != "digits" && words[1] != "phone")) return Usage;
                    if (!inputs.ContainsKey(words[1])) inputs[words[1]] = (words[1] == "digits" ? new TMP_DigitValidator() : (TMP_InputValidator)new TMP_PhoneNumberValidator(), "");
                    var input = inputs[words[1]];
                    int pos = input.text.Length;
                    Call(() => { foreach (char ch in words[2]) input.validator.Validate(ref input.text, ref pos, ch); });
                    inputs[words[1]] = input;
                    break;
                case "seed":
                    if (words.Length != 2 || !int.TryParse(words[1], out var seed)) return Usage;
                    UnityEngine.Random.InitState(seed);
                    return null;
                case "quit":
                    Engine.QuitRequested = true;
                    return null;
                default:
                    return Usage;
            }
            Frames(2);
            return null;
        }

        /// <summary>A call into game code as Unity's event system makes it: an exception is logged and play goes on.</summary>
        static void Call(Action call)
        {
            try { call(); } catch (Exception e) { Engine.Log(e); }
        }

        static PointerEventData Pointer(GameObject slot)
        {
            return new PointerEventData { pointerCurrentRaycast = new RaycastResult { gameObject = slot == null ? null : slot.transform.GetChild(2).gameObject } };
        }

        static string Shown(GameObject go) { return go != null && go.activeInHierarchy ? "shown" : "hidden"; }

        static string F(float v) { return v.ToString("0.##", CultureInfo.InvariantCulture); }

        public string View()
        {
            var sb = new StringBuilder();
            var scene = SceneManager.GetActiveScene().name;
            sb.AppendLine("scene " + scene + "  time " + F(Time.time) + "s");
            var gm = UnityEngine.Object.FindObjectOfType<GameManager>();
            if (gm != null && gm.LoadingPage)
                sb.AppendLine("loading  " + Get<GameObject[]>(gm, "loadingTip").FirstOrDefault(t => t.activeSelf)?.name);
            var start = UnityEngine.Object.FindObjectOfType<StartManager>();
            if (start != null)
                sb.AppendLine("webtoon " + Shown(Get<GameObject>(start, "webtoon")) + "  skip " + Shown(Get<GameObject>(start, "skipButton"))
                    + "  effects playing: " + string.Join(" ", Get<ParticleSystem[]>(UnityEngine.Object.FindObjectOfType<UIEffect>(), "breakEffect").Where(p => p.isPlaying).Select(p => p.name)));
            var end = UnityEngine.Object.FindObjectOfType<EndManager>();
            if (end != null)
                sb.AppendLine("blind panel alpha " + F(Get<GameObject>(end, "blindPanel").GetComponent<Image>().color.a) + "  title " + Shown(Get<GameObject>(end, "skipButton")));
            var sample = UnityEngine.Object.FindObjectOfType<DropdownSample>();
            if (sample != null)
            {
                sb.AppendLine("text: " + Get<TextMeshProUGUI>(sample, "text").text.Replace("\n", " | "));
                foreach (var input in inputs) sb.AppendLine(input.Key + ": " + input.Value.text);
            }
            if (Play != null) GameView(sb, Play);
            return sb.ToString();
        }

        void GameView(StringBuilder sb, PlayManager pm)
        {
            var hearts = Get<Image[]>(pm, "playerHp");
            var durability = Get<Slider>(pm, "durabilitySlider");
            string Bar(string button) { var b = Get<Button>(pm, button + "Button"); var s = b.transform.GetChild(0).GetComponent<Slider>(); return button + " " + F(s.value) + "/" + F(s.maxValue) + (b.enabled ? " on" : " off"); }
            var phase = new[] { "morning", "afternoon", "night" }.FirstOrDefault(p => Get<Image>(pm, "progressImage").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("progress_" + p));
            sb.AppendLine("floor " + Get<TextMeshProUGUI>(pm, "floorText").text + "  day " + Get<TextMeshProUGUI>(pm, "dayCountText").text + " (" + phase + ")"
                + "  durability " + F(durability.value) + "/" + F(durability.maxValue) + "  pick level " + Get<int>(pm, "nowPickLevel"));
            sb.AppendLine("hearts " + string.Join(" ", hearts.Select(h => F(h.fillAmount))) + (hearts[0].sprite == Sprite("poisonheart") ? " (poison)" : ""));
            sb.AppendLine("bars: " + Bar("flash") + ", " + Bar("pick") + ", " + Bar("durability"));
            var items = Get<Image[]>(pm, "invenItemImage");
            if (items != null)
                sb.AppendLine("inventory " + string.Join(" ", items.Select((img, i) => (i + 1) + ":" + (img.gameObject.activeSelf && img.sprite != null ? img.sprite.name : "-") + (i == Get<int>(pm, "selectIndex") ? "<" : ""))));
            var map = UnityEngine.Object.FindObjectOfType<Tilemap>();
            var marks = new Dictionary<(int, int), char>();
            var things = new List<string>();
            void Mark(GameObject go, char c, string what)
            {
                if (go == null || !go.activeInHierarchy) return;
                var p = go.transform.position;
                marks[(Mathf.RoundToInt(p.x), Mathf.RoundToInt(p.y))] = c;
                things.Add(what + "(" + Mathf.RoundToInt(p.x) + "," + Mathf.RoundToInt(p.y) + ")");
            }
            foreach (var o in Get<List<GameObject>>(pm, "spawnObject")) Mark(o, o.GetComponent<global::Object>().Name == "web" ? '%' : 'o', o.GetComponent<global::Object>().Name);
            foreach (var o in Get<List<GameObject>>(pm, "spawnItem")) Mark(o, '*', o.GetComponent<global::Object>().Name);
            Mark(Get<GameObject>(pm, "spawnLadder"), 'L', "ladder");
            Mark(Get<GameObject>(pm, "spawnSkull"), 'K', "skull");
            Mark(Get<GameObject>(pm, "spawnAmetisstone"), '$', "stone");
            foreach (var o in Get<List<GameObject>>(pm, "spawnEnemy"))
            {
                var e = o.GetComponent<Enemy>();
                Mark(o, e.Die ? 'x' : "spqbvwzm"[Array.IndexOf(Enemies, e.Name)], e.Name + (e.Die ? " dead" : " hp " + string.Join("/", Get<Image[]>(e, "hp").Select(h => F(h.fillAmount)))));
            }
            Mark(Get<GameObject>(pm, "spawnPlayer"), '@', "player");
            if (map != null && map.gameObject.activeInHierarchy)
            {
                var bounds = map.cellBounds;
                for (int y = bounds.yMax - 1; y >= bounds.yMin; y--)
                {
                    sb.Append(y.ToString().PadLeft(4) + " ");
                    for (int x = bounds.xMin; x < bounds.xMax; x++)
                    {
                        var tile = map.GetTile(new Vector3Int(x, y));
                        char c = tile == null ? ' ' : tile.name switch { "Wall" => '#', "Half_Wall" => '=', "Weak_Wall" => 'R', "Half_Weak_Wall" => 'r', "Bomb" => 'B', "0" => '.', "Ground" => '.', _ => tile.name[0] };
                        sb.Append(marks.TryGetValue((x, y), out var m) ? m : c);
                    }
                    sb.AppendLine();
                }
                sb.AppendLine("     x from " + bounds.xMin + "  (# wall, R rock, r half rock, = half wall, B bomb, digits bombs around, @ player)");
            }
            if (things.Count > 0) sb.AppendLine("on map: " + string.Join(", ", things));
            var player = Get<GameObject>(pm, "spawnPlayer");
            if (player != null)
            {
                var ps = player.GetComponent<Player>();
                var say = Get<TextMeshProUGUI>(ps, "sayTmp").text;
                var cam = Camera.main.transform.position;
                sb.AppendLine("camera (" + F(cam.x) + ", " + F(cam.y) + ")  light " + F(Get<UnityEngine.Rendering.Universal.Light2D>(ps, "myLight").pointLightOuterRadius) + "  hand " + (ps.Hand == null ? "-" : ps.Hand.name)
                    + (Get<bool>(ps, "isStop") ? "  stuck in web" : "") + (say != "" ? "  says: " + say : ""));
            }
            var tm = Get<TutorialManager>(pm, "tutorialManager");
            var guide = Get<GameObject>(tm, "guide");
            if (guide.activeInHierarchy) sb.AppendLine("guide: " + Get<TextMeshProUGUI>(tm, "guideTmp").text + (Get<GameObject>(tm, "nextButton").activeInHierarchy ? "  [next]" : ""));
            if (Get<GameObject>(pm, "PickUpgradePanel").activeInHierarchy)
                sb.AppendLine("pick upgrade panel: ametis " + Get<TextMeshProUGUI>(pm, "upgradePickText").text + "  [efficiency] [luck] [power] [close]");
            var content = Get<GameObject>(pm, "abilityContent");
            if (Get<GameObject>(pm, "AmetisstonePanel").activeInHierarchy)
                sb.AppendLine("ametis stone panel: " + string.Join(" ", Enumerable.Range(0, content.transform.childCount).Select(i => content.transform.GetChild(i).gameObject).Where(g => g.activeSelf).Select(g => "[" + g.name + "]")) + " [stoneclose]");
            if (Get<GameObject>(pm, "diePanel").activeInHierarchy) sb.AppendLine("you died  [restart] [main]");
            var line = Get<LineRenderer>(pm, "attackLine");
            if (line.enabled && line.positionCount == 2) sb.AppendLine("throw line " + line.GetPosition(0) + " -> " + line.GetPosition(1));
        }
    }
}
