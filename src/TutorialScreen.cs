/*
 * Pages through tutorial screens with previous, next and quit buttons, keeping one screen active
 * and switching the buttons at either end. Quitting sends TutorQuitButtonPressed by name to
 * eventsReceiver.
 */
using UnityEngine;

public class TutorialScreen : MonoBehaviour
{
	public GameObject	eventsReceiver;
	public GameObject[] screens;
	public int			currentScreenNumber = 0;
	
	public GameObject	prevButton;
	public GameObject	nextButton;
	public GameObject	quitButton;
	
	public void NextButtonPressed()
	{
		// On the last screen Next acts as Quit, so a next button still left visible there ends the
		// tutorial.
		if (currentScreenNumber < screens.Length - 1)
			NextScreen();
		else
			QuitButtonPressed();
	}
	
	public void PreviousButtonPressed()
	{
		if (currentScreenNumber > 0)
			PreviousScreen();
	}
	
	public void QuitButtonPressed()
	{
		eventsReceiver.SendMessage("TutorQuitButtonPressed");	
	}
	
	
	/// <summary>
	/// With three screens, Next from screen 0 shows screen 1 and the previous button; the next Next
	/// reaches screen 2, hides Next and shows Quit.
	/// </summary>
	private void NextScreen()
	{
		if (currentScreenNumber < screens.Length - 1)
		{
			NGUITools.SetActive(screens[currentScreenNumber], false);
			currentScreenNumber++;
			NGUITools.SetActive(screens[currentScreenNumber], true);
			
			if (currentScreenNumber >= screens.Length - 1)
			{
				NGUITools.SetActive(nextButton, false);
				NGUITools.SetActive(quitButton, true);
			}
			
			if (currentScreenNumber > 0)
				NGUITools.SetActive(prevButton, true);
		}
	}
	
	/// <summary>
	/// The previous button is hidden only on returning to screen 0, and Quit gives way to Next as
	/// soon as the index drops below the last screen.
	/// </summary>
	private void PreviousScreen()
	{
		if (currentScreenNumber <= screens.Length - 1)
		{
			NGUITools.SetActive(screens[currentScreenNumber], false);
			currentScreenNumber--;
			NGUITools.SetActive(screens[currentScreenNumber], true);
			
			if (currentScreenNumber <= 0)
				NGUITools.SetActive(prevButton, false);
			
			if (currentScreenNumber < screens.Length - 1)
			{
				NGUITools.SetActive(nextButton, true);
				NGUITools.SetActive(quitButton, false);
			}
		}
	}
}
