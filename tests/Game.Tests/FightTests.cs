// The fight, from Fight on the map to the blows. The first battle's enemy
// is Varro (sword and shield); each test reaches his fight from the map as a player does and plays one job with typed commands.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>
/// xUnit makes a new instance for every test, so _phase and _qteSlash start fresh in each one.
/// </summary>
public class FightTests
{
	// the enemy's attack phases, as the tutorials follow them
	string _phase = "";
	// the slash the perfect-break QTE asks for
	CombatEnums.Direction _qteSlash = CombatEnums.Direction.None;

	// Map, first battle's flag, Fight: the intro plays, then the prepare screen.
	static TestGame EnterFight(Action<PlayerProfile> beforeFight)
	{
		TestGame game = TestGame.OnMap();
		game.EnterFight(beforeFight);
		Assert.Equal("PlayerStateCinematics", Player.GetCurrentStateName());
		return game;
	}

	// ... and Fight on the prepare screen: the fight-start cinematic, then both fighters stand ready.
	TestGame StartFight(Action<PlayerProfile> beforeFight = null)
	{
		TestGame game = EnterFight(beforeFight);
		game.FightOnPrepareScreen();
		// The handlers are added only once the fight has started, so the intro's moves don't set
		// _phase.
		Enemy.EventStartAttackPreparation += delegate { _phase = "preparation"; };
		Enemy.EventStartAttackExecution += delegate { _phase = "execution"; };
		return game;
	}

	// Until the enemy starts preparing a blow (its hit lands 1.6 s later, 0.2 s into the execution)
	void UntilEnemyPrepares(TestGame game)
	{
		// _phase is cleared first so a phase set by an earlier blow can't end the wait at once.
		_phase = "";
		game.Until(() => _phase == "preparation", 10f);
	}

	// Frame by frame until the enemy's blow starts its execution: the parry window is open until the hit lands 0.2 s later.
	void UntilEnemyStrikes(TestGame game)
	{
		_phase = "";
		// The loop moves one frame per step, because with only 0.2 s between the start of
		// execution and the hit, a longer wait could let the window pass. It gives up after 300
		// frames.
		for (int i = 0; _phase != "execution"; i++)
		{
			Assert.True(i < 300, "timed out");
			game.Run("wait 0");
		}
	}

	// A dodge to the side the coming blow can be dodged to (straight blows either way).
	static string DodgeButton()
	{
		CombatEnums.Direction dir = Enemy.StateAttack.GetCurrentAttackData().AttackDir;
		// Right, DownRight and UpLeft blows are dodged to the right, and every other direction to
		// the left.
		bool right = dir == CombatEnums.Direction.Right || dir == CombatEnums.Direction.DownRight || dir == CombatEnums.Direction.UpLeft;
		return right ? "UICamera/HUD/ButtonRight" : "UICamera/HUD/ButtonLeft";
	}

	// Dodges blows until one was the last of its combo: the enemy is left open, the next hit makes him vulnerable to a combo.
	// It also opens the perfect-break QTE, whose slash is kept.
	void DodgeALastAttack(TestGame game)
	{
		bool open = false;
		// This handler is added before the dodges, since the QTE may open on the dodge itself.
		Enemy.StartPerfectBreakRandomQteSlash += (duration, dir) => _qteSlash = dir;
		Player.EventLastAttackDodgeSuccessful += delegate { open = true; };
		for (int i = 0; i < 6 && !open; i++)
		{
			UntilEnemyPrepares(game);
			// The hit lands 1.6 s after preparation starts, so the tap at 1.45 s comes 0.15 s
			// early. The 0.4 s that follows, 1.85 s in all, lets the blow pass.
			game.Run("wait 1.45", "tap " + DodgeButton(), "wait 0.4");
		}
		Assert.True(open);
		// The combo's swipes must find the player idle, or they are queued behind the dodge.
		game.Until(() => Player.GetCurrentStateName() == "PlayerStateIdle", 3f);
	}

	// A 3-hit combo's swipes, the first not the QTE's slash (that one would perfectly break instead and close the combo).
	string[] ThreeHitCombo(string gap = "0.2")
	{
		// The first and third swipes go the same way and the second goes the other. A Right slash
		// starts the combo with left, and any other slash, None too, starts it with right.
		string a = _qteSlash == CombatEnums.Direction.Right ? "left" : "right", b = a == "right" ? "left" : "right";
		return new string[] { "swipe " + a, "wait " + gap, "swipe " + b, "wait " + gap, "swipe " + a };
	}

	static Fsm<EnemyController> EnemyFsm()
	{
		// The private _fsm field is read by name. If that field is renamed, GetField returns null
		// and the call fails.
		return (Fsm<EnemyController>)typeof(EnemyController)
			.GetField("_fsm", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Enemy);
	}

	static object EnemyState()
	{
		return EnemyFsm().CurrentState;
	}

	// A finger's swipe reaches PlayerController.HandleGesture once, with its direction.
	[Fact]
	public void ASwipeReachesThePlayerWithItsDirection()
	{
		using (TestGame game = StartFight())
		{
			List<CombatEnums.Direction> seen = new List<CombatEnums.Direction>();
			Player.EventHandleGesture += seen.Add;
			game.Run("swipe upleft", "wait 1.5", "swipe down", "wait 1.5");
			// Checking the whole list also proves each swipe arrived once and in order.
			Assert.Equal(new[] { CombatEnums.Direction.UpLeft, CombatEnums.Direction.Down }, seen);
		}
	}

	// The idle enemy's deferred change to attack happens at the next update, the state it left being the previous one.
	[Fact]
	public void TheEnemyLeavesIdleForItsAttackAtTheNextUpdate()
	{
		using (TestGame game = StartFight())
		{
			object current = null, previous = null;
			Enemy.EventStartAttackPreparation += delegate { current = EnemyFsm().CurrentState; previous = EnemyFsm().PreviousState; };
			UntilEnemyPrepares(game);
			Assert.Same(Enemy.StateAttack, current);
			Assert.IsType<EnemyStateIdle>(previous);
		}
	}

	[Fact]
	public void FightShowsTheIntroThenThePrepareScreenAndFightStartsIt()
	{
		using (TestGame game = StartFight())
		{
			Assert.True(Combat.CombatStarted);
			Assert.Same(Enemy.StateIdle, EnemyState());
			game.Until(() => game.Screen().Contains("UICamera/HUD/EnemyLife/Value: \"300\""), 2f);
			string screen = game.Screen();
			Assert.DoesNotContain("UICamera/CombatPrepare/Fight", screen);
			Assert.Contains("UICamera/HUD/PlayerLife/Value: \"" + Player.PlayerConfig.Stats.CurrentHp + "\"", screen);
			Assert.Contains("UICamera/HUD/ButtonShield", screen);
		}
	}

	[Fact]
	public void SkipEndsTheIntroAtOnce()
	{
		using (TestGame game = EnterFight(null))
		{
			game.Run("tap UICamera/HUD/ButtonSkip", "wait 0.7");
			Assert.Contains("UICamera/CombatPrepare/Fight/Label: \"Fight\"", game.Screen());
			Assert.Equal("PlayerStateCinematics", Player.GetCurrentStateName());
		}
	}

	[Fact]
	public void EnemyAttacksAndHurtsThePlayer()
	{
		using (TestGame game = StartFight())
		{
			float hp = Player.PlayerConfig.Stats.CurrentHp;
			UntilEnemyPrepares(game);
			game.Run("wait 2");
			Assert.True(Player.PlayerConfig.Stats.CurrentHp < hp);
			Assert.Contains("UICamera/HUD/PlayerLife/Value: \"" + Player.PlayerConfig.Stats.CurrentHp + "\"", game.Screen());
		}
	}

	[Fact]
	public void SwipeDuringTheEnemysBlowHurtsHim()
	{
		using (TestGame game = StartFight())
		{
			UntilEnemyPrepares(game);
			game.Run("swipe right", "wait 0.5");
			Assert.True(Enemy.CurrentHitPoints < 300f);
			Assert.Contains("UICamera/HUD/EnemyLife/Value: \"" + Enemy.CurrentHitPoints + "\"", game.Screen());
		}
	}

	[Theory]
	[InlineData("0.2")]
	// a pause between the blows, shorter than the link time after each, keeps the combo going
	[InlineData("1")]
	public void ThreeSwipesInASequenceMakeALastAttack(string gap)
	{
		using (TestGame game = StartFight())
		{
			int lastAttack = 0;
			// Only the combo's size is kept, and 3 is expected from three swipes.
			Player.EventLastAttack += delegate (int size, int count, bool alive, bool critical) { lastAttack = size; };
			DodgeALastAttack(game);
			float hp = Enemy.CurrentHitPoints;
			game.Run(ThreeHitCombo(gap));
			game.Run("wait 0.3");
			Assert.Same(Enemy.StateVulnerable, EnemyState());
			Assert.Equal(3, lastAttack);
			Assert.True(Enemy.CurrentHitPoints < hp);
			Assert.Contains("UICamera/Feedback/LastAttack: \"3-hit combo!\"", game.Screen());
			// the crowd cheers the combo
			Assert.Contains(UnityEngine.Object.FindObjectsOfType(typeof(AudioSource)), o => ((AudioSource)o).isPlaying && ((AudioSource)o).clip == Combat.CrowdController._cheerClips[0]);
		}
	}

	[Fact]
	public void ShieldBlocksTheBlowAndDrainsStamina()
	{
		using (TestGame game = StartFight())
		{
			float hp = Player.PlayerConfig.Stats.CurrentHp;
			float stamina = Player.PlayerConfig.Stats.CurrentStamina;
			UntilEnemyPrepares(game);
			game.Run("wait 1.45", "tap UICamera/HUD/ButtonShield", "wait 0.3");
			Assert.Equal(hp, Player.PlayerConfig.Stats.CurrentHp);
			Assert.True(Player.PlayerConfig.Stats.CurrentStamina < stamina);
			// Replacing "Great block!" with "Blocked!" lets either feedback pass.
			Assert.Contains("Blocked!\"", game.Screen().Replace("Great block!\"", "Blocked!\""));
		}
	}

	[Fact]
	public void DodgeAvoidsTheBlow()
	{
		using (TestGame game = StartFight())
		{
			float hp = Player.PlayerConfig.Stats.CurrentHp;
			UntilEnemyPrepares(game);
			game.Run("wait 1.45", "tap " + DodgeButton(), "wait 0.4");
			Assert.Equal("PlayerStateDodge", Player.GetCurrentStateName());
			Assert.Equal(hp, Player.PlayerConfig.Stats.CurrentHp);
			// After the replacement, "Dodged!" and any text ending in "dodge!" pass alike.
			Assert.Contains("dodge!\"", game.Screen().Replace("Dodged!\"", "dodge!\""));
		}
	}

	[Fact]
	public void SpecialAttackFiresWhenTheBarIsFull()
	{
		using (TestGame game = StartFight())
		{
			DodgeALastAttack(game);
			game.Run(ThreeHitCombo());
			game.Run("wait 1");
			Assert.True(Player.SpecialAttackPoints >= Player.GetSpecialTotalPoints(0));
			float hp = Enemy.CurrentHitPoints;
			game.Run("tap UICamera/HUD/ButtonSpecial");
			Assert.Equal("PlayerStateSpecialAttack", Player.GetCurrentStateName());
			// Firing the special spends the whole bar.
			Assert.Equal(0f, Player.SpecialAttackPoints);
			Assert.Contains("UICamera/Feedback/Special: \"Special attack!\"", game.Screen());
			game.Run("wait 2");
			Assert.True(Enemy.CurrentHitPoints < hp);
		}
	}

	[Fact]
	public void HealthPotionFromThePotionMenuIsDrunk()
	{
		ItemPotion potion = null;
		using (TestGame game = StartFight(profile =>
		{
			potion = Resources.Load<ItemPotion>("PotionHealth");
			profile.AddRewardItem(potion);
			profile.AddRewardItem(Resources.Load<ItemPotion>("PotionAttack"));
			profile.AddRewardItem(Resources.Load<ItemPotion>("PotionStamina"));
		}))
		{
			// One of each potion was added in the callback before the fight.
			Assert.Equal(1, Profile.PlayerInventory[potion.Id].Amount);
			UntilEnemyPrepares(game);
			game.Run("wait 2");
			PlayerConfig.PlayerStats stats = Player.PlayerConfig.Stats;
			Assert.True(stats.CurrentHp < stats.TotalHp);
			game.Run("tap UICamera/HUD/ButtonPotions", "wait 0.5");
			Assert.Contains("UICamera/HUD/PotionMenu/PotionHealth/Amount: \"1\"", game.Screen());
			game.Run("tap UICamera/HUD/PotionMenu/PotionHealth");
			// The health potion sets life to a share of the total. With Benefit 0.5 and 200 total
			// life, life becomes 100.
			Assert.Equal(stats.TotalHp * potion.Benefit, stats.CurrentHp);
			// Drinking the last potion removes the entry, so no entry with amount 0 is left.
			Assert.Null(Profile.PlayerInventory[potion.Id]);
			Assert.Contains("UICamera/Feedback/HealthPotion: \"Health potion\"", game.Screen());
			// the rage potion strengthens the hits, the stamina potion makes the blocks cost less
			game.Run("wait 1", "tap UICamera/HUD/ButtonPotions", "wait 0.5", "tap UICamera/HUD/PotionMenu/PotionAttack");
			game.Run("wait 1", "tap UICamera/HUD/ButtonPotions", "wait 0.5", "tap UICamera/HUD/PotionMenu/PotionStamina");
			Assert.True(stats.CurrentAttackPower > stats.TotalAttackPower);
			Assert.True(stats.StaminaDrainBuff > 1f);
		}
	}

	static PlayerProfile Profile { get { return GameManager.Instance.PlayerProfile; } }

	[Fact]
	public void LeechPerkHealsThePlayerOnEachHit()
	{
		// the perk chosen in a slot (the stats screen's perk overlay)
		using (TestGame game = StartFight(p => p.PlayerPerks.PerkSlot[0] = PerkSlotType.leech))
		{
			UntilEnemyPrepares(game);
			// The first blow lands, so the heal has room below full life.
			game.Run("wait 2");
			float hp = Player.PlayerConfig.Stats.CurrentHp;
			UntilEnemyPrepares(game);
			game.Run("swipe right", "wait 0.5");
			Assert.True(Enemy.CurrentHitPoints < 300f);
			PerksSet perks = Resources.Load<PerksSet>("PerksSet");
			Assert.True(perks.PerkLeech.Enabled);
			Assert.Equal(hp + perks.PerkLeech.HpAmount, Player.PlayerConfig.Stats.CurrentHp);
		}
	}

	[Fact]
	public void SwipeWhileThePlayerCannotAttackIsQueued()
	{
		using (TestGame game = StartFight())
		{
			int attacks = 0;
			Player.EventHandleGesture += delegate { attacks++; };
			UntilEnemyPrepares(game);
			// The swipe comes during the dodge, so it isn't handled at once but after the dodge
			// ends, within 3 s.
			game.Run("wait 1.45", "tap " + DodgeButton(), "swipe left");
			Assert.Equal("PlayerStateDodge", Player.GetCurrentStateName());
			Assert.Equal(0, attacks);
			game.Until(() => attacks == 1, 3f);
			Assert.Equal("PlayerStateAttack", Player.GetCurrentStateName());
		}
	}

	// The swipe that parries the coming blow (EnemyStateAttack.CheckParrySuccess): a blow from above (Down) is met by a swipe up,
	// one from a side by a swipe to that side.
	static string ParrySwipe()
	{
		switch (Enemy.StateAttack.GetCurrentAttackData().AttackDir)
		{
			case CombatEnums.Direction.Up: return "swipe down";
			case CombatEnums.Direction.Down: return "swipe up";
			case CombatEnums.Direction.UpLeft: return "swipe downleft";
			case CombatEnums.Direction.UpRight: return "swipe downright";
			case CombatEnums.Direction.DownLeft: return "swipe upleft";
			case CombatEnums.Direction.DownRight: return "swipe upright";
			default: return "swipe " + Enemy.StateAttack.GetCurrentAttackData().AttackDir.ToString().ToLowerInvariant();
		}
	}

	// Swipes as each blow starts to fall (its parry window) until the combo's last blow is parried: no blow lands, the enemy is open.
	[Fact]
	public void SwipeInTheParryWindowParriesTheLastBlow()
	{
		using (TestGame game = StartFight())
		{
			bool lastParried = false, vulnerable = false;
			float hp = Player.PlayerConfig.Stats.CurrentHp;
			Player.EventLastAttackParrySuccessful += delegate { lastParried = true; };
			Enemy.EventVulnerableParry += delegate { vulnerable = true; };
			for (int i = 0; i < 6 && !lastParried; i++)
			{
				UntilEnemyStrikes(game);
				// The swipe is made right as execution starts, inside the 0.2 s before the hit.
				game.Run(ParrySwipe());
			}
			Assert.True(lastParried);
			Assert.Contains("UICamera/Feedback/ParryLastSuccessful: \"Great parry!\"", game.Screen());
			game.Until(() => vulnerable, 2f);
			Assert.Same(Enemy.StateVulnerable, EnemyState());
			Assert.Equal(hp, Player.PlayerConfig.Stats.CurrentHp);
		}
	}

	// A dodged last blow opens the perfect-break QTE (one avoided blow is enough for a short combo): its arrow's slash, swiped
	// inside the window, turns the player around the enemy and lands a critical blow.
	[Fact]
	public void TheQteSlashSwipedInItsWindowPerfectlyBreaks()
	{
		using (TestGame game = StartFight())
		{
			DodgeALastAttack(game);
			// The slash only counts inside the QTE window, so the test waits for it.
			game.Until(() => Enemy.IsWithinQteWindow, 3f);
			float hp = Enemy.CurrentHitPoints, angle = Player.PlayerDegAngle;
			game.Run("swipe " + _qteSlash.ToString().ToLowerInvariant());
			Assert.Equal("PlayerStatePerfectBreak", Player.GetCurrentStateName());
			Assert.Same(Enemy.StateVulnerable, EnemyState());
			Assert.False(Enemy.IsOpenForPerfectBreak);
			// The player turns a quarter turn, either way.
			Assert.Equal(90f, Math.Abs(Player.PlayerDegAngle - angle));
			// the camera turns with him
			Assert.Equal(90f, Math.Abs(Player.CurrentPerfectBreakAngle()));
			game.Run("wait 1");
			PlayerConfig.PlayerStats stats = Player.PlayerConfig.Stats;
			// A critical blow deals attack power times the critical factor, taken exactly once.
			Assert.Equal(hp - stats.CurrentAttackPower * stats.CriticalAttackPowerFactor, Enemy.CurrentHitPoints);
			Assert.IsType<EnemyStateTurn>(EnemyState());
			Assert.Contains("UICamera/Feedback/PerfectBreak: \"Perfect break!\"", game.Screen());
		}
	}
}
