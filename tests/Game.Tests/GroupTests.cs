/*
 * Starts the app and a new game, then builds a group on map 0 in which the joiner already leads
 * the follower, to check that joining a leader hands it the joiner's followers and that disposing
 * the leader clears their follow_ link.
 */
using game;
using main;
using Xunit;

namespace Game.Tests
{
	/// <summary>Guests' groups, as the exchange at a facility joins them and the map disposes of them.</summary>
	[Collection("Framework")]
	public class GroupTests
	{
		[Fact]
		public void AJoiningLeaderBringsItsFollowersAndADisposedLeaderLetsThemGo()
		{
			DebugTests.StartApp();
			foreach (string line in PlayerRun.NewGame)
				Player.Run(line);
			AppData apdat = AppData.GetInstance();
			Human leader = apdat.CreateHuman(apdat.maps_[0], 1, 0);
			Human joiner = apdat.CreateHuman(apdat.maps_[0], 1, 1);
			Human follower = apdat.CreateHuman(apdat.maps_[0], 1, 2);
			joiner.JoinGroupMember(follower);
			// After this join the leader holds both guests and the joiner holds none.
			leader.JoinGroupMember(joiner);
			Assert.Equal(2, leader.followers_.Size());
			Assert.Same(leader, follower.follow_);
			Assert.Equal(0, joiner.followers_.Size());
			leader.Dispose();
			Assert.Null(follower.follow_);
			follower.LeaveGroupMember();
		}
	}
}
