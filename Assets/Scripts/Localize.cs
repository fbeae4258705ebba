/*
 * Holds the game's interface, story, tutorial and dialogue text as three parallel public string
 * arrays (Japanese, English and Chinese), each indexed by the integer value of a Message member.
 * No lookup method exists here, so a caller picks the array for the active language and reads it
 * at the Message cast to int. The enum and the arrays are tied only by position. A new message
 * must go in at the same place in the enum and in all three arrays, or every later entry shows the
 * wrong text and the last ones index past the end. A few entries are fragments joined around a
 * runtime value.
 */
using UnityEngine;

/// <summary>
/// Apart from its three arrays the class holds no state. Those fields are public and not readonly,
/// so any caller can replace an array or overwrite its entries.
/// </summary>
public static class Localize{

	// ID定義
	public enum Message
	{
		/// <summary>
		/// None is 0 and pairs with string.Empty at index 0 of each array, so a default Message
		/// reads as blank text.
		/// </summary>
		None,

		// ボタン・画面共通
		Play,
		/// <summary>
		/// From Play onward, each member's value is its array index; for example, Battle is 2 and
		/// reads "VS Battle" in the English array.
		/// </summary>
		Battle,
		Config,
		StageSelectTitle,
		BattleTitle,
		ConfigTitle,
		NameSettingTitle,
		Story,
		Tutorial,
		Instruction,
		ScreenInstruction,
		Ending,
		/// <summary>
		/// Victory1 and Victory2 are the two halves of one sentence. The caller puts the target
		/// count between them, and the prefix opens size and color rich-text tags that the suffix
		/// closes. With 10, the English pair gives "...block\n to
		/// &lt;size=28&gt;&lt;color=yellow&gt;10&lt;/color&gt;&lt;/size&gt; or less".
		/// </summary>
		Victory1,
		Victory2,
		/// <summary>
		/// BattleWiFi to Disconnect cover the local-network match screens. In all three arrays,
		/// BattleMakeRoom reads as waiting for an opponent and BattleFindRoom as joining one, and
		/// WaitServer and WaitClient hold the matching waiting messages.
		/// </summary>
		BattleWiFi,
		NameSettingInput,	
		BattleMakeRoom,
		BattleFindRoom,
		WaitServer,
		WaitClient,
		BattleSetting,
		WaitOpponent,
		Disconnect,
		Start,
		Cancel,
		Character,
		Accept,
		BlockSize,
		/// <summary>
		/// Large, Medium and Small are the captions for the choices listed under BlockSize.
		/// </summary>
		Large,
		Medium,
		Small,
		VictoryCondition,
		ButtonNameSetting,
		/// <summary>
		/// ButtonResetBest labels the action, while ResetBest holds the confirmation question text.
		/// </summary>
		ButtonResetBest,
		ResetBest,
		/// <summary>
		/// The display names follow the same order as the profiles Intro1 to Intro7, so NameShiba +
		/// k and Intro1 + k describe the same character for k from 0 to 6.
		/// </summary>
		NameShiba,
		NameSiropochi,
		NameBoo,
		NameKuronyaa,
		NameMaru,
		NameRon,
		NameMayuge,

		// ストーリー文言
		Story1, // 柴犬の紹介文
		/// <summary>
		/// Story1 to Story4 are consecutive values, so Story1 + i for i from 0 to 3 reaches each
		/// opening line in reading order.
		/// </summary>
		Story2, // 試験を受ける
		Story3, // 返事
		Story4, // 試練の開始

		// エンディング文言
		Ending1, 
		/// <summary>
		/// Ending1 to Ending5 use the same consecutive layout, five entries that close with the "to
		/// be continued" line.
		/// </summary>
		Ending2,
		Ending3,
		Ending4,
		Ending5,

		// 説明書
		Tutorial1,
		/// <summary>
		/// The eight tutorial entries sit at contiguous positions even though the member names jump
		/// from 6 to 8; only position decides which string each member reads.
		/// </summary>
		Tutorial2,
		Tutorial3,
		Tutorial4,
		Tutorial5,
		Tutorial6,
		Tutorial8,
		/// <summary>
		/// Tutorial9 is the screen legend: five paragraphs A to E separated by newlines, each
		/// letter wrapped in its own size and color tags.
		/// </summary>
		Tutorial9,
		/// <summary>
		/// AddChar1 and AddChar2 wrap a character name supplied at runtime. In English, AddChar1 +
		/// "Maru" + AddChar2 yields a quoted "Maru" followed by the sentence saying it was added to
		/// the battle characters.
		/// </summary>
		AddChar1, // 追加キャラ開放説明文1
		AddChar2, // 追加キャラ開放説明文2

		// プライバシーポリシー
		Policy,

		// コミュの台詞
		Serif1A, // 「よし！いくよ！」
		/// <summary>
		/// Serif1A and Serif1B open six A/B pairs, one for each rival from Siropochi to Master
		/// Mayuge in Name order. The A line is Sibakyu's and the B line is the rival's, so rival
		/// n's pair starts at Serif1A + 2 * (n - 1).
		/// </summary>
		Serif1B, // 「しばきゅーに勝てるかなぁ…」

		Serif2A, // 「絶対に負けないぞ！」
		Serif2B, // 「弱そうだね。遊んであげるよ。」

		Serif3A, // 「きみ、ネコだよね…」
		Serif3B, // 「勝ち続けてNo.1犬になるよ！」
		Serif4A, // 「絶対勝つよ！」
		Serif4B, // 「きみにかてるかなー？\nぼくはつよいよー」
		Serif5A, // 「僕も全力で戦います！」
		Serif5B, // 「全力で行くぞ！しばきゅー！」
		Serif6A, // 「マユゲ先生！よろしくお願いします！」
		Serif6B, // 「よくここまで来れたのぉ。\nどれ、しばきゅーの力を見てみようかの。」

		// 導入部
		Intro,
		/// <summary>
		/// Intro is the gallery heading. Intro1 to Intro7 are profiles, each a breed name, a blank
		/// line, then description lines split by \n.
		/// </summary>
		Intro1,
		Intro2,
		Intro3,
		Intro4,
		Intro5,
		Intro6,
		Intro7,

		/// <summary>
		/// StoreReview and OfficialPage hold only button captions; none of the three arrays
		/// contains link text.
		/// </summary>
		StoreReview, // 星の評価リンク
		OfficialPage, // 公式ページリンク
		/// <summary>
		/// The enum and each array hold 86 entries, so Dornerex is 85 and indexes the final credit
		/// line in every language.
		/// </summary>
		Dornerex, // 中国語翻訳者リンク
	};
		
	// 日本語版
	public static string[] MessageJP =
	{
		string.Empty,

		// ボタン・画面説明
		"プレイ",
		"対戦",
		"設定",
		"ステージ選択",
		"対戦設定",
		"設定／その他",
		"名前設定",
		"ストーリー",
		"説明書",
		"操作説明",
		"画面説明",
		"エンディング",
		"勝利条件：相手のブロックを <size=38><color=yellow>",
		"</color></size> 個以下に減らす",
		"同じWiFi上のデバイスで対戦を行います",
		"対戦で使用する名前を入力してください",
		"対戦相手を待つ",
		"対戦に参加する",
		"対戦相手を待っています",
		"対戦相手を探しています",
		"対戦条件を決めてスタートを押してください",
		"対戦相手のスタートを待っています",
		"通信が切断されました",
		"スタート",
		"キャンセル",
		"キャラクター",
		"決定",
		"ブロックのサイズ",
		"大",
		"中",
		"小",
		"勝利条件（相手のブロックを次の数より少なくする）",
		"対戦で使用する名前を設定する",
		"ベストスコアをリセットする",
		"ベストスコアをリセットしますか？",
		"しばきゅー",
		"しろぽち",
		"ぶー",
		"くろにゃー",
		"まる",
		"ロン",
		"マユゲ先生",

		// ストーリー文言
		"ここは近所の犬たちがあつまる、とある公園…ある日、柴犬の『しばきゅー』は犬たちの長老である『マユゲ先生』によばれました。",
		"「しばきゅーや、おまえもそろそろ自分のなわばりを持ってもよいころじゃ」\n「そこで、その前におまえにどれだけの実力があるか試験をしようと思うのじゃが異論はないな？」",
		"「はいっ！わかりましたマユゲ先生。」",
		"こうして『しばきゅー』のなわばりをかけた試練がはじまったのでした。",

		// エンディング文言
		"「ようやった！しばきゅー。試験は合格じゃ！」\n「これでおまえも一人前じゃ！」",
		"「これで自分のなわばりがもてるぞ！よかったな、しばきゅー」",
		"「はいっ！ありがとうございます！」",
		"こうして、『しばきゅー』の試練は幕を閉じたのでした。",
		"すべての様子を遠くから眺める謎の影・・・\n『しばきゅー』の挑戦はまだまだ終わらない！\n\n＜つづく？＞",

		// 説明書
		"自分のフィールドからブロックをドラッグして相手のフィールドへ動かします。",
		"相手のフィールドにくっつけます。",
		"縦・横・斜めに同じ色を３つそろえるとブロックが消えます。",
		"ブロックは３つまでまとめて動かせます。",
		"複数のブロックを動かしているときはタップすると順番を変更できます。",
		"ブロックを消すとゲージがたまり、相手より先にゲージをすべて貯めると自分のフィールドに新たなブロックが１行追加されます。",
		"相手のブロックを勝利条件に示された値以下まで減らすと勝ちです。",
		"<size=38><color=yellow>A</color></size>ブロックを消すとたまるゲージと、勝利条件までの残り数を示すカウンタです。\n<size=38><color=magenta>B</color></size>相手のフィールドです。\n<size=38><color=blue>C</color></size>デリートゾーン：ここに取り残されたブロックは消えます。また、勝利条件やテロップもここに表示されます。\n<size=38><color=green>D</color></size>自分のフィールドです。\n<size=38><color=cyan>E</color></size>スコアとベストスコアです。",
		"対戦で使用できるキャラクターに\n「",
		"」\nが追加されました。",

		// プライバシーポリシー
		"プライバシーポリシー",

		// コミュの台詞
		"よし！いくよ！",
		"しばきゅーに勝てるかなぁ…",
		"絶対に負けないぞ！",
		"弱そうだね。遊んであげるよ。",
		"きみ、ネコだよね…",
		"勝ち続けてNo.1犬になるよ！",
		"絶対勝つよ！",
		"きみにかてるかなー？\nぼくはつよいよー",
		"僕も全力で戦います！",
		"全力で行くぞ！しばきゅー！",
		"マユゲ先生！よろしくお願いします！",
		"よくここまで来れたのぉ。\nどれ、しばきゅーの力を見てみようかの。",

		// 導入部
		"キャラクター図鑑",
		"柴犬\n\n好奇心旺盛な若い柴犬。\n近所の犬が集まる公園で遊ぶのが大好き。\n自分の縄張りをもらうためにご近所犬の長であるマユゲ先生の試練に挑む。",
		"紀州犬\n\n優しい性格でしばきゅーのおさななじみ。\nしばきゅーがマユゲ先生の試練に挑むことになったので、\n自分も何となく流れで試練に参加することになった。",
		"ブルテリア\n\n自信家だけどちょっとおっちょこちょい。\n自分がしばきゅーやしろぽちより上じゃないと気が済まないので\nマユゲ先生の試練に参加することにした。",
		"ねこ\n\n自分のことを犬と思い込んでいる変わった猫。\n気まぐれで突然現れたりいなくなったりする。\nご近所犬のNo.1を目指してしばきゅーと対決する。",
		"パグ\n\nお散歩が嫌いで食べるのと寝るのが大好き。\n普段はおおらかで優しい性格\nでも、いざという時の実力はご近所犬の中でも相当強い。",
		"シェパード\n\nご近所犬のリーダーでしばきゅーの先輩。\n正義感いっぱいの頼れる存在。\nマユゲ先生に次ぐ実力でしばきゅーの挑戦を受ける。",
		"ミニチュアシュナウザー\n\nご近所犬の一番の長老\nもっとも物知りで近所の犬みんなに尊敬されている\n圧倒的な実力にしばきゅーは勝てるのか？",

		// 公式ページ
		"このアプリを評価する",
		"公式ホームページ",

		"中国語翻訳 Pujia8スタジオ",
	};

	// 英語版
	public static string[] MessageEN =
	{
		string.Empty,

		// ボタン・画面説明
		"Play",
		"VS Battle",
		"Setting",
		"Stage select",
		"Battle settings",
		"Settings",
		"Enter your name",
		"Story",
		"Instruction",
		"Operating instruction",
		"Screen instruction ",
		"Ending",
		"Victory condition: reduce the opponent's block\n to <size=28><color=yellow>",
		"</color></size> or less",
		"Battle with devices on the same WiFi connection",
		"Please enter the name to use in the match",
		"Wait for the opponent",
		"Join the matchup",
		"Waiting for opponent",
		"Looking for an opponent",
		"Please decide match conditions and press start",
		"Waiting for the opponent's start",
		"Connection disconnected",
		"Start",
		"Cancel",
		"Characters",
		"Accept",
		"Block size",
		"Large",
		"Medium",
		"Small",
		"Victory condition",
		"Setting your name",
		"Reset best score",
		"Are you sure you want to reset your best score?",
		"Sibakyu",
		"Siropochi",
		"Boo",
		"Kuronyaa",
		"Maru",
		"Ron",
		"Master Mayuge",

		// ストーリー文言
		"Here is a park where neighborhood dogs gather ...One day, Shiba Inus \"Sibakyu\" was called by a dogs elder, \"Master Mayuge\".",
		"Sibakyu, It's about time you have own territory.\nSo, I will test how much you have the ability before that.Is there no objection?",
		"Yes! Okay Master Mayuge.",
		"Thus the challenge of \"Sibakyu\" has begun.",

		// エンディング文言
		"Well done! Sibakyu. You got through the examination!\nNow, you are a full-fledged!",
		"With this, you can have your own territory! It was good, Sibakyu",
		"Yes! Thank you!",
		"In this way, the challenge of \"Sibakyu\" has ended.",
		"Mysterious shadow was watching from a distance ...\nThe challenge of \"Sibakyu\" is not over yet!\n\n<to be continued?>",

		// 説明書
		"Drag the block from your field and move it to the opponent's field.",
		"Attach the block to the opponent's field.",
		"The blocks will be disappeared, if 3 equal colors of blocks are arranged vertically, horizontally and diagonally.",
		"You can move up to three blocks at a time.",
		"When you are moving several blocks, you can change the order by tapping.",
		"When you delete the block, the gauge gathers, If you accumulate all the gauges before the opponent, a new block is added to your field.",
		"If you reduce the opponent's block to less than the value indicated in the victory condition, you win.",
		"<size=38><color=yellow>A</color></size> A gauge that accumulates when you delete a block and a counter that shows the number of remaining victory conditions.\n<size=38><color=magenta>B</color></size> It is the opponent's field.\n<size=38><color=blue>C</color></size> Delete Zone: The blocks left behind here will disappear. Victory conditions and telops are also displayed here.\n<size=38><color=green>D</color></size> It is my own field.\n<size=38><color=cyan>E</color></size> Score and best score.",
		"\"",
		"\"\nhas been added to the characters that can be used in the battle.",

		// プライバシーポリシー
		"privacy policy",

		// コミュの台詞
		"Alright. Here we go.",
		"I wonder if I can win Sibakyu...",
		"I will never lose!",
		"You seem to be weak. I'll play with you.",
		"You're a cat, are not you?...",
		"I win all and become No.1 dogs!",
		"I will definitely win!",
		"I wonder if you can win.\nI am strong.",
		"Me too. I will fight with full power!",
		"I will fight with all my power! Sibakyu!",
		"Master Mayuge!Please give me guidance!",
		"You have arrived here. Great.\nWhich, I will try the power of Sibakyu.",

		// 導入部
		"Character introduction",
		"Shiba Inu\n\nA curious young Shiba Inu.\nHe loves to play in a park where neighborhood dogs gather.\nIn order to get his own territory he challenges the test of \"Master Mayuge\" who is the head of a neighborhood dog.",
		"Kishu dog\n\nGentle personality. Sibakyu's childhood friend.\nSince \"Sibakyu\" challenged the test of \"Master Mayuge\", he decided to join together.",
		"Bull terrier\n\nHe is confident, but he is a bit stupid.\nHe decided to join because he dislikes being below \"Sibakyu\" or \"Siropochi\".",
		"Cat\n\nAn unusual cat who is thinking of himself as a dog.\nHe suddenly appears and disappears with caprice.\nHe will fight against \"Sibakyu\" with the aim of becoming the No.1 dog in the neighborhood.",
		"Pug\n\nHe don't likes walking and he likes to eat and sleep.\nNormally it is gentle and kind personality.\nHowever, the ability at the time of emergency is quite strong among the neighborhood dogs.",
		"Shepard\n\nHe is the leader of a neighborhood dog, senior of \"Sibakyu\".\nHe has a sense of justice, a reliable entity.\nHe fights \"Sibakyu\" with as strong a power as \"Master Mayuge\".",
		"Miniature Schnauzer\n\nThe elder of dogs in the neighborhood.\nHe is the most familiar and respected by every neighboring dog.\nDoes \"Sibakyu\" win against his overwhelming ability?",

		"Review this app",
		"Official website",

		"Chinese translation Dornerex studio"
	};

	// 中国語版
	public static string[] MessageCN =
	{
		string.Empty,

		// ボタン・画面説明
		"游玩",
		"对战",
		"设定",
		"选择关卡",
		"对战设定",
		"设定／其他",
		"设定名字",
		"故事",
		"说明书",
		"操作说明",
		"画面说明",
		"结局",
		"胜利条件，将对方的砖块减少至<size=38><color=yellow>",
		"</color></size>个以下",
		"与连接同一Wifi的设备对战",
		"输入对战使用的名字",
		"等待对手",
		"参加对战",
		"正在等待对手",
		"正在寻找对手",
		"请决定对战条件后按下开始",
		"正在等待对方按下开始",
		"网络断开",
		"开始",
		"取消",
		"角色",
		"确定",
		"砖块大小",
		"大",
		"中",
		"小",
		"胜利条件（使对方的砖块数目低于该数字）",
		"设定对战使用的名称",
		"清除最高分记录",
		"确定要清除最高分记录吗？",
		"柴Q",
		"白汪汪",
		"波波",
		"黑喵喵",
		"球球",
		"阿龙",
		"眉毛老师",

		// ストーリー文言
		"有一天，在一带的狗狗们所聚集的公园之中……柴犬“柴Q”被狗狗长老“眉毛老师”传唤。",
		"“柴Q呀，你也是时候该拥有自己的地盘了。”\n“在那之前，我得先看看你有多少本事，你没有意见吧？”",
		"“好的！明白了，眉毛老师！”",
		"就这样，柴Q赌上地盘的测试开始了。",

		// エンディング文言
		"“干得好！柴Q，你通过测试了！”\n“这下你也能独当一面了！”",
		"“这下你终于能拥有自己的地盘了！干得好，柴Q！”",
		"“是！谢谢老师！”",
		"就这样，柴Q的测试闭幕了。",
		"神秘的身影在远方观察着他们的一举一动……\n柴Q的挑战还没有结束！\n\n＜未完待续？＞",

		// 説明書
		"拖动自己场地内的砖块，移动到对方的场地中。",
		"碰上对方的场地。",
		"横·竖·斜有3个相同颜色砖块连接，则砖块将消失。",
		"一次可以移动3个砖块。",
		"移动多个砖块时，可点击更换它们的顺序。",
		"消除砖块可积累计量条，比对方先积累至满，则可在自己场地追加一列砖块。",
		"使对方的砖块数目低于获胜条件显示的数目，则获胜。",
		"<size=38><color=yellow>A</color></size>消除砖块可积累的计量槽，还有获胜条件的剩余回合数。\n<size=38><color=magenta>B</color></size>对手的场地。\n<size=38><color=blue>C</color></size>删除区域：该区域内的砖块将消失。获胜条件和滚动条消息也在此显示。\n<size=38><color=green>D</color></size>自己的场地。\n<size=38><color=cyan>E</color></size>分数和最高分。",
		"对战可使用\n「",
		"」\n了。",

		// プライバシーポリシー
		"隐私条款",

		// コミュの台詞
		"好！上吧！",
		"能战胜柴Q吗……",
		"我绝对不会输！",
		"看起来很弱，陪你玩玩吧。",
		"你是猫吧……",
		"我要不断获胜，成为第一名的狗狗！",
		"我一定要赢！",
		"你能战胜我吗？\n我可是很强的。",
		"我也会全力以赴！",
		"我会全力以赴，柴Q！",
		"眉毛老师，请多关照！",
		"亏你能来到这里。\n给我看看你的厉害吧，柴Q。",

		// 導入部
		"角色图鉴",
		"柴犬\n\n好奇心旺盛的年轻柴犬。\n最喜欢在一带的狗狗聚集的公园玩耍。\n为了得到自己的地盘，挑战眉毛老师的试炼。",
		"纪州犬\n\n性格温柔，柴Q的发小。\n柴Q要挑战眉毛老师的试炼，\n他也跟着以同样的理由参加了试炼。",
		"叭啦狗。\n\n自信心强，可是有点迷糊。\n觉得自己一定要比柴Q和白汪汪更强。\n于是参加了眉毛老师的试炼。",
		"猫咪\n\n误以为自己是狗狗的怪猫咪。\n性格随性，会突然出现又突然离开。\n想成为这一带最强的狗狗，而和柴Q对决。",
		"哈巴狗。\n\n讨厌散步，喜欢吃睡。\n平时性格开朗温和，\n可是关键时刻能发挥出一带狗狗中首屈一指的实力。",
		"狼狗\n\n一带狗狗的领袖，柴Q的前辈。\n正义感强，很可靠的存在。\n实力仅次于眉毛老师，接受了柴Q的挑战。",
		"德国钢毛犬。\n\n一带的狗狗中年纪最大的长老。\n最见多识广的狗狗，饱受所有狗狗尊敬。\n拥有压倒性的实力，柴Q能战胜他吗？",

		// 公式ページ
		"为本应用打分",
		"官方网站",

		"中文版翻译 Dornerex studio"
	};
}
