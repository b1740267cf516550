// Temporary: the start adds these components, whose own files are not in the build yet. Each
// class leaves this file when its issue brings its file in.
public class FacebookRequestManager : SVSingletonBehaviour<FacebookRequestManager> { }
public class SpeedSpellManager : SVSingletonBehaviour<SpeedSpellManager> { }
public class BoostManager : SVSingletonBehaviour<BoostManager> { }
public class GiftInboxManager : SVSingletonBehaviour<GiftInboxManager> { }
public class LeaderboardManager : SVSingletonBehaviour<LeaderboardManager> { }
public class Spring2014Manager : SVSingletonBehaviour<Spring2014Manager> { }
