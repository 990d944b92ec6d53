/*
 * Generates a random upper-cased name: either a single name, or a first and last name joined by a
 * space. singleNameChance decides between the two, and each name is drawn uniformly by index from
 * its list. Other code reaches the component through the static instance.
 */
using UnityEngine;

public class RandomNaming : MonoBehaviour {
	
	/// <summary>
	/// Holds whichever instance was enabled last. It is not cleared when that object is disabled.
	/// </summary>
	public static RandomNaming instance { get; private set; }
	
	/// <summary>
	/// Random.value lies in [0, 1] inclusive and is compared with &lt;=. So 0.7 gives about a 70%
	/// chance of a single name, and 1 always gives one.
	/// </summary>
	public float singleNameChance = 0.7f;
	
	string[] firstNames = {"Thomas", "Terry", "Tyler", "Theo", "Mike", "John", "Dave", "Andrew", "Drew", "Ty", "Steve", "Rick", "Jason", "Benny", "Joe", "James", "Tom", "Marcel", "Ryan", "Chris", "Darren", "Jimmy", "Aaron", "Billy", "Brad", "Charles", "Ed", "Frank", "Gary", "Henry", "Hank", "Jack", "Ken", "Kenny", "Liam", "Larry", "Manolo", "Martin", "Luis", "Angela", "Matt", "Nelson", "Jack", "Alberto", "Lewis", "Jenson", "Fernando", "Niki", "Tony", "Mark", "Sergio", "Michael", "Jackie", "Jim", "Allen", "Alain", "Ayrton", "Cindy", "Shannon", "Carla", "Dena"};
	
	string[] lastNames = {"Hamilton", "Stewart", "Alonso", "Farnbacher", "Edwards", "Vettel", "Rosberg", "Webber", "Button", "Perez", "Massa", "Andretti", "Schumacher", "Brabham", "Piquet", "Lauda", "Stewart", "Clark", "Prost", "Senna", "Johnson", "Miller", "Jones", "Hilton", "Leasure", "Hanks", "Sheen", "Flaherty", "Petty", "Awesome", "Badaz", "Landry", "Kerpal", "Pecquer", "Coats", "Rothschild", "Nassef", "Neworth", "Foster", "Simarro"};
	
	string[] singleNames = {"James", "John", "Robert", "Michael", "William", "David", "Richard", "Joseph", "Charles", "Thomas", "Christopher", "Daniel", "Matthew", "Donald", "Anthony", "Paul", "Mark", "George", "Steven", "Kenneth", "Andrew", "Edward", "Brian", "Joshua", "Kevin", "Ronald", "Timothy", "Jason", "Jeffrey", "Gary", "Ryan", "Nicholas", "Eric", "Stephen", "Jacob", "Larry", "Frank", "Jonathan", "Scott", "Justin", "Raymond", "Brandon", "Gregory", "Samuel", "Patrick", "Benjamin", "Jack", "Dennis", "Jerry", "Alexander", "Tyler", "Douglas", "Henry", "Peter", "Walter", "Aaron", "Jose", "Adam", "Harold", "Zachary", "Nathan", "Carl", "Kyle", "Arthur", "Gerald", "Lawrence", "Roger", "Albert", "Keith", "Jeremy", "Terry", "Joe", "Sean", "Willie", "Jesse", "Ralph", "Billy", "Austin", "Bruce", "Christian", "Roy", "Bryan", "Eugene", "Louis", "Harry", "Wayne", "Ethan", "Jordan", "Russell", "Alan", "Philip", "Randy", "Juan", "Howard", "Vincent", "Bobby", "Dylan", "Johnny", "Phillip", "Craig", "Mary", "Patricia", "Elizabeth", "Jennifer", "Linda", "Barbara", "Susan", "Margaret", "Jessica", "Dorothy", "Sarah", "Karen", "Nancy", "Betty", "Lisa", "Sandra", "Helen", "Donna", "Ashley", "Kimberly", "Carol", "Michelle", "Amand"};
	
	void OnEnable () 
	{
		instance = this;
	}
	
	public string GetRandomName()
	{
		float randomValue = Random.value;
		if (randomValue <= singleNameChance)
		{
			return GetSingleName();
		}
		else
		{
			return GetFullName();
		}
	}
	
	string GetFullName()
	{
		// The int overload of Random.Range excludes its upper bound, so each index falls between 0
		// and Length - 1.
		int firstNameIndex = Random.Range(0, firstNames.Length);
		int lastNameIndex = Random.Range(0, lastNames.Length);
		
		// Both parts are upper-cased, so Joe and Miller become JOE MILLER.
		return firstNames[firstNameIndex].ToUpper() + " " + lastNames[lastNameIndex].ToUpper();
	}
	
	string GetSingleName()
	{
		// The same exclusive bound gives an index from 0 to singleNames.Length - 1.
		int nameIndex = Random.Range(0, singleNames.Length);
		return singleNames[nameIndex].ToUpper();
	}
}
