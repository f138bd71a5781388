using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;

namespace MIRELIX.Tests
{
	/// <summary>
	/// Jobs 11 and 12 (fort economy, wagons) and the rules they rest on: Construction's pricing,
	/// refunds and spawns, Resource's caravans and deliveries.
	/// </summary>
	[Collection("Game")]
	public class EconomyTests
	{
		static GameDriver Game { get { return GameDriver.Game; } }

		/// <summary>
		/// A new skirmish, and its free base sites, the farthest from every squad first. Reinforcements,
		/// which come to every blue fort, are let come first when they are near.
		/// </summary>
		static BaseSite[] QuietSites()
		{
			if (20001 - Tanarec.Instance.UpdateCount % 20001 < 500)
				Game.Send("wait 400");
			Game.NewSkirmish();
			return World.Instance.BaseSiteList.Where(s => s.OccupyingBase == null)
				.OrderByDescending(s => World.Instance.SquadList.Min(q => Vector3.Distance(q.Position, s.Position))).ToArray();
		}

		static T Add<T>(SquadTypes type, SquadGenres genre, Vector3 at, int side) where T : Squad
		{
			T squad = (T)World.Instance.CreateSquad((int)type, (int)genre, at, side, side);
			Game.Send("wait 1");
			return squad;
		}

		static Base Fort(Vector3 at, int supply)
		{
			Base fort = Add<Base>(SquadTypes.SQUAD_Base, SquadGenres.SQUAD_Base, at, 0);
			fort.GetResourceSilos().Supply = supply;
			// No growth unless a test asks for it, so that the amounts stay exact.
			fort.GetResourceSilos().Production = 0;
			return fort;
		}

		static Construction Works(Base fort)
		{
			return (Construction)fort.GetBaseComponent(BaseComp.COMPONENT_Construction);
		}

		/// <summary>
		/// Puts the camera over the squad and right-clicks it, which shows its panel.
		/// </summary>
		static string Inspect(Squad squad)
		{
			Tanarec.Instance.CameraMatrix.Position = new Vector3(-squad.Position.X, -300, -squad.Position.Z);
			Game.Send("wait 1");
			return Game.Send(GameDriver.MouseAt(squad.Position), "wait 1\nbutton right down\nwait 1\nbutton right up\nwait 2");
		}

		static string Key(string key, bool shift = false, int frames = 1)
		{
			string press = "key " + key + " down\nwait " + frames + "\nkey " + key + " up\nwait 1";
			return Game.Send(shift ? "key LeftShift down\n" + press + "\nkey LeftShift up" : press);
		}

		[Fact]
		public void FortGrowsBuildsAndDefends()
		{
			Base fort = Fort(QuietSites()[0].Position, 0);
			Resource silo = fort.GetResourceSilos();
			string panel = Inspect(fort);
			Assert.Contains("Fortress\\nHP: 500/500, NRG: 0/0\\nCapacity: 2/10\\nResource: 0/1000", panel);
			silo.Production = 1;
			int from = Tanarec.Instance.UpdateCount;
			Game.Send("wait 125");
			Assert.Equal(Enumerable.Range(from, Tanarec.Instance.UpdateCount - from).Count(k => k % 200 == 0), silo.Supply);
			silo.Production = 0;

			silo.Supply = 300;
			Key("E");
			Wagon wagon = World.Instance.SquadList.OfType<Wagon>().Single(w => Vector3.Distance(w.Position, fort.Position) < 10);
			Assert.Equal(100, wagon.Supply);
			Assert.Equal(200, silo.Supply);

			Assert.Contains("sound Audio/BeginBuild", Key("D1"));
			Assert.Contains("Resource: 150/1000\\nConstructing: ", Inspect(fort));
			Key("D0");
			Assert.Equal(200, silo.Supply);

			Key("D2");
			Assert.Equal(125, silo.Supply);
			string done = Game.Send("wait 610");
			Assert.Contains("sound Audio/BaseCreated", done);
			Assert.Single(World.Instance.SquadList, q => q.SquadType == SquadTypes.SQUAD_HeavyPusher && q.CombatSide == 0 && Vector3.Distance(q.Position, fort.Position) < 10);

			Key("D3", shift: true);
			Assert.Equal(95, silo.Supply);
			Game.Send("wait 610");
			Assert.Equal(1, fort.GetBaseComponent(BaseComp.COMPONENT_Turret).Count);
			Squad raider = Add<Squad>(SquadTypes.SQUAD_LightPusher, SquadGenres.SQUAD_Pusher, fort.Position + new Vector3(38, 0, 0), 1);
			Squad far = Add<Squad>(SquadTypes.SQUAD_LightPusher, SquadGenres.SQUAD_Pusher, fort.Position + new Vector3(0, 0, 45), 1);
			Game.Send("wait 30");
			Assert.True(raider.Life < raider.MaxLife);
			Assert.Equal(far.MaxLife, far.Life);
		}

		[Fact]
		public void WagonDeliversAndBuildsAFort()
		{
			BaseSite[] sites = QuietSites();
			Base fort = Fort(sites[0].Position, 10);
			Wagon carrier = Add<Wagon>(SquadTypes.SQUAD_Wagon, SquadGenres.SQUAD_Wagon, fort.Position + new Vector3(10, 0, 0), 0);
			carrier.Supply = 80;
			Wagon red = Add<Wagon>(SquadTypes.SQUAD_Wagon, SquadGenres.SQUAD_Wagon, fort.Position - new Vector3(10, 0, 0), 1);
			// A release at an enemy fort sends no wagon there, which would hand it the supply.
			Inspect(Add<Base>(SquadTypes.SQUAD_Base, SquadGenres.SQUAD_Base, sites[2].Position, 1));
			Game.Send("button left down\nwait 1\nbutton left up\nwait 1");
			Assert.Null(carrier.DestinationBase);
			Inspect(fort);
			Game.Send("button left down\nwait 1\nbutton left up\nwait 1");
			Assert.Same(fort, carrier.DestinationBase);
			// Only the player's own wagons take the order.
			Assert.Null(red.DestinationBase);
			Game.Send("wait 300");
			Assert.DoesNotContain(carrier, World.Instance.SquadList);
			Assert.Equal(90, fort.GetResourceSilos().Supply);

			// A free site stays free only while an enemy is within 35 of it.
			BaseSite site = sites[1];
			World.Instance.CreateSquad((int)SquadTypes.SQUAD_LightPusher, 0, site.Position + new Vector3(0, 0, 30), 1, 1);
			Wagon builder = Add<Wagon>(SquadTypes.SQUAD_Wagon, SquadGenres.SQUAD_Wagon, site.Position, 0);
			Assert.Contains("Wagon\\nHP: 100/100\\nNRG: 0/0\\nSupply: 0\\n\"", Inspect(builder));
			Assert.Contains("sound Audio/BeginBuild", Key("D1"));
			Assert.Contains("Building fort: ", Inspect(builder));
			Key("D2");
			Assert.Equal(0, builder.Construction);
			Key("D1");
			string built = Game.Send("wait 650");
			Assert.Equal(0, site.OccupyingBase.CombatSide);
			Assert.DoesNotContain(builder, World.Instance.SquadList);
			Assert.Contains("We now control " + World.Instance.SquadList.Count(q => q is Base && q.CombatSide == 0 && q.GUID <= site.OccupyingBase.GUID) + " forts.", built);
		}

		[Fact]
		public void EveryPricedUnitSpawnsAndAFinishedOrderRefundsNothing()
		{
			Base fort = Fort(QuietSites()[0].Position, 1000);
			Construction works = Works(fort);
			Inspect(fort);
			// D1..D5: the menu's first five rows, in SquadTypes order.
			for (int i = 0; i < 5; i++)
			{
				Key("D" + (i + 1));
				int paid = fort.GetResourceSilos().Supply;
				var before = World.Instance.SquadList.ToList();
				works.BuildAmount = works.BuildTime - 1;
				Game.Send("wait 10");
				Squad unit = World.Instance.SquadList.Except(before).Single(q => q.CombatSide == 0 && Vector3.Distance(q.Position, fort.Position) < 10);
				Assert.Equal((SquadTypes)i, unit.SquadType);
				Assert.Equal(UnitBlueprintListing.Instance.GetBlueprint((SquadTypes)i).SquadGenre, unit.SquadGenre);
				Key("D0");
				Assert.Equal(paid, fort.GetResourceSilos().Supply);
			}
		}

		[Fact]
		public void PricingChargesOnlyOrdersThatStartAndRefundsUpToCapacity()
		{
			Base fort = Fort(QuietSites()[0].Position, 75);
			Resource silo = fort.GetResourceSilos();
			Inspect(fort);
			// The price must be exceeded, not met.
			Key("D2");
			Assert.Equal(0, Works(fort).BuildTime);
			Assert.Equal(75, silo.Supply);
			// The Wagon has no build time (E makes it): holding D9 orders and charges nothing.
			silo.Supply = 500;
			Key("D9", frames: 6);
			Assert.Equal(500, silo.Supply);
			// A cancelled Shield (50) comes back, but only up to the storage capacity.
			Key("D4", shift: true);
			Assert.Equal(450, silo.Supply);
			silo.Supply = 980;
			Key("D0");
			Assert.Equal(1000, silo.Supply);
		}

		[Fact]
		public void CaravansShipAtMostAHundredAndOverflowIsRefused()
		{
			BaseSite[] sites = QuietSites();
			Base fort = Fort(sites[0].Position, 130);
			Inspect(fort);
			Key("E");
			Wagon wagon = World.Instance.SquadList.OfType<Wagon>().Single(w => Vector3.Distance(w.Position, fort.Position) < 10);
			Assert.Equal(100, wagon.Supply);
			Assert.Equal(30, fort.GetResourceSilos().Supply);
			Game.Send("wait 60");
			Key("E");
			Assert.Single(World.Instance.SquadList.OfType<Wagon>(), w => Vector3.Distance(w.Position, fort.Position) < 10);

			// A full fort refuses the whole load: the wagon stays beside it with its supply.
			Base full = Fort(sites[1].Position, 950);
			wagon.DestinationBase = full;
			wagon.Position = full.Position + new Vector3(10, 0, 0);
			Game.Send("wait 200");
			Assert.Contains(wagon, World.Instance.SquadList);
			Assert.Null(wagon.DestinationBase);
			Assert.Equal(100, wagon.Supply);
			Assert.Equal(950, full.GetResourceSilos().Supply);
			// With room for exactly the load it is taken, filling the fort.
			full.GetResourceSilos().Supply = 900;
			wagon.DestinationBase = full;
			Game.Send("wait 10");
			Assert.Equal(1000, full.GetResourceSilos().Supply);
			Assert.DoesNotContain(wagon, World.Instance.SquadList);
		}
	}
}
