/*
 * Tests the process-wide resource store: typed properties on resources, directed links between
 * resources, and lists built from inverse links by intersection and difference. Make and Names are
 * the shared helpers. The tests check that a derived list reflects later link changes and
 * deletions without being built again. All tests share the "Game" collection, so xUnit runs them
 * one at a time rather than in parallel.
 */
using System.Collections.Generic;
using App.Caching;
using App.Data;
using Xunit;

// The resource store is one instance for the process: each test registers what it uses (registering again is harmless).
[Collection("Game")]
public class ResourceStoreTests
{
	private static readonly ResourceStore Store = ResourceStore.GetInstance();

	/// <summary>
	/// Static initializers run in textual order, so Store is set before this calls Register; if
	/// this field came first, Register would call through a null Store.
	/// </summary>
	private static readonly int Member = Register();

	/// <summary>
	/// Registers two resource types with Name as their display property, four typed property kinds
	/// and one directed link type, and returns the link's id, which each test passes to AddLink and
	/// GetInverseLinks.
	/// </summary>
	private static int Register()
	{
		Store.RegisterResourceType("Worker", "Name");
		Store.RegisterResourceType("Team", "Name");
		Store.RegisterPropertyType("Name", ItemKind.Text, ToggleFlags.None);
		Store.RegisterPropertyType("Strength", ItemKind.Integer, ToggleFlags.None);
		Store.RegisterPropertyType("Hired", ItemKind.Date, ToggleFlags.None);
		Store.RegisterPropertyType("Wage", ItemKind.Real, ToggleFlags.None);
		return Store.RegisterLinkType("Member", ValueMask.Directed, ToggleFlags.None);
	}

	/// <summary>
	/// Creates a resource of the given type and sets its Name; Release is called before returning,
	/// and callers still add links and properties through the returned record.
	/// </summary>
	private static IRecord Make(string type, string name)
	{
		IRecord record = Store.CreateResource(type);
		record.SetProperty("Name", name);
		record.Release();
		return record;
	}

	/// <summary>
	/// Collects each record's DisplayName in the list's enumeration order, so the assertions also
	/// check that order.
	/// </summary>
	private static List<string> Names(IDataTable list)
	{
		List<string> names = new List<string>();
		foreach (IRecord record in list)
		{
			names.Add(record.DisplayName);
		}
		return names;
	}

	[Fact]
	public void ResourcesKeepTypedValuesAndLinksAndTheDerivedListsFollowTheirSources()
	{
		IRecord ares = Make("Worker", "Ares");
		ares.SetProperty("Strength", 9);
		ares.SetProperty("Hired", new System.DateTime(2022, 1, 15));
		ares.SetProperty("Wage", 2.5);
		IRecord hera = Make("Worker", "Hera");
		IRecord zeus = Make("Worker", "Zeus");
		IRecord ants = Make("Team", "Ants");
		IRecord bees = Make("Team", "Bees");
		ants.AddLink(Member, ares);
		ants.AddLink(Member, hera);
		bees.AddLink(Member, hera);
		bees.AddLink(Member, zeus);

		// Worked lists: ants holds Ares and Hera and bees holds Hera and Zeus, so both is Hera and
		// onlyAnts is Ares.
		IDataTable antsWorkers = ants.GetInverseLinks("Worker", Member);
		IDataTable beesWorkers = bees.GetInverseLinks("Worker", Member);
		IDataTable both = antsWorkers.IntersectWith(bees.GetInverseLinks("Worker", Member));
		IDataTable onlyAnts = antsWorkers.ExceptWith(beesWorkers);

		Assert.Equal(9, Store.GetResource(ares.ResourceId).GetIntProperty("Strength"));
		Assert.Equal(new System.DateTime(2022, 1, 15), ares.GetDateProperty("Hired"));
		Assert.Equal(2.5, ares.GetDoubleProperty("Wage"));
		// With the negated link id the test expects the team that linked to ares, which is only
		// ants.
		Assert.Equal("Ants", ares.GetLinkProperty(-Member).DisplayName);
		Assert.Equal(new[] { "Ares", "Hera" }, Names(antsWorkers));
		Assert.Equal(new[] { "Hera" }, Names(both));
		Assert.Equal(new[] { "Ares" }, Names(onlyAnts));

		// Zeus joins ants and is already in bees, so both grows to Hera and Zeus while onlyAnts
		// stays Ares, with no new call to IntersectWith or ExceptWith.
		ants.AddLink(Member, zeus);
		Assert.Equal(new[] { "Hera", "Zeus" }, Names(both));
		Assert.Equal(new[] { "Ares" }, Names(onlyAnts));
		// Dropping Hera from bees moves her from both to onlyAnts.
		bees.RemoveLink(Member, hera);
		Assert.Equal(new[] { "Zeus" }, Names(both));
		Assert.Equal(new[] { "Ares", "Hera" }, Names(onlyAnts));
	}

	[Fact]
	public void ListsWithNoCommonResourceIntersectEmpty()
	{
		IRecord owls = Make("Team", "Owls");
		IRecord bats = Make("Team", "Bats");
		IRecord athena = Make("Worker", "Athena");
		owls.AddLink(Member, athena);
		// Hades only makes the bats list non-empty, so the intersection is empty because the two
		// teams share no worker.
		bats.AddLink(Member, Make("Worker", "Hades"));

		IDataTable both = owls.GetInverseLinks("Worker", Member).IntersectWith(bats.GetInverseLinks("Worker", Member));
		Assert.Equal(0, both.GetCount());

		// Linking athena into bats makes the intersection that started empty report her.
		bats.AddLink(Member, athena);
		Assert.Equal(new[] { "Athena" }, Names(both));
	}

	[Fact]
	public void ADeletedResourceLeavesItsListsAndTheListsDerivedFromThem()
	{
		IRecord cows = Make("Team", "Cows");
		IRecord pigs = Make("Team", "Pigs");
		IRecord apollo = Make("Worker", "Apollo");
		IRecord hermes = Make("Worker", "Hermes");
		cows.AddLink(Member, apollo);
		cows.AddLink(Member, hermes);
		pigs.AddLink(Member, hermes);
		IDataTable cowsWorkers = cows.GetInverseLinks("Worker", Member);
		IDataTable both = cowsWorkers.IntersectWith(pigs.GetInverseLinks("Worker", Member));
		IDataTable onlyCows = cowsWorkers.ExceptWith(pigs.GetInverseLinks("Worker", Member));

		// Hermes is in both teams, so deleting him empties both, leaves apollo in cowsWorkers and
		// leaves onlyCows unchanged, since it never held him.
		hermes.Delete();

		Assert.Equal(new[] { "Apollo" }, Names(cowsWorkers));
		Assert.Equal(0, both.GetCount());
		Assert.Equal(new[] { "Apollo" }, Names(onlyCows));
		// The deleted resource's id no longer resolves through the store.
		Assert.Throws<InvalidResourceIdException>(() => Store.GetResource(hermes.ResourceId));
	}
}
