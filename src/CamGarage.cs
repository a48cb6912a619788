using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Audio;
using System;
using UnityEngine.SceneManagement;
using ProgressBar;

public class CamGarage : MonoBehaviour
{
	[Space(2)]
	public GameObject image;
	[Space(2)]
	public List<GameObject>allCars;
	[Space(10)]
	public int currentCar;
	[Space(10)]
	public GameObject gameobjectLock;
	public GameObject gameobjectLockTime;
	public GameObject gameobjectLockDate;
	public GameObject gameObjectLockMap;
	public GameObject starUnlock;
	public Iap myIap;
	[Space(10)]
	public GUITexture guiColorPick;
	public GUITexture guiColorPickLock;
	public GameObject gameobjectLockColor;
	public Texture2D txtColorPick;
	[Space(10)]
	public ProgressBarBehaviour progressAcc;
	public ProgressBarBehaviour progressSpeed;
	public ProgressBarBehaviour progressHand;
	[Space(10)]
	public UnityEngine.UI.Text carName;
	public UnityEngine.UI.Text txtBuyPrice;
	public GameObject priceBtn;
	public UnityEngine.UI.Text Price;
	public GameObject BuyALL;
	[Space(10)]
	public UnityEngine.UI.Text txtStarU;
	public UnityEngine.UI.Text txtStars;
	[Space(10)]
	public UnityEngine.UI.Text txtTimeUnlock;
	[Space(10)]
	public UnityEngine.UI.Text txtMapUnlock;
	[Space(10)]
	public List<Image> allPoints;
	public Sprite pointOn;
	public Sprite pointOff;
	[HideInInspector]
	private float Speed=10f;
	[HideInInspector]
	private float DistanceDefault=5.6f;
	[HideInInspector]
	private int AngleDefault=12;
	[HideInInspector]
	private Vector2 minAngle=new Vector2(-10,15);
	[HideInInspector]
	private Vector3 Target=new Vector3(0,0.5f,0);
	[HideInInspector]
	private Vector3 rotateView = new Vector3(0,45,0);
	[HideInInspector]
	private float TOUCH_SCALE_FACTOR = 0.1f;
	int carStep;
	float carCountScale;
	float previousX;
	float previousY;
	float demiTourOldY;
	float demiTourOldX;
	bool leftClick;
	bool isRetourAngleNormal=true;
	float distance;
	int lastSens=1;
	Transform thisTransform;
	Vector3 normalCam;
	Quaternion currentRotation;
	Vector3 backwardUp;
	float sizeColorPick;
	float sizeColorPickBig;
	float sizeColorPickBigDIV2;
	float paddingColorPick;

	double TimeFirstLaunch;
	double TimeNow;
	double TimeLeft;
	bool CalculUnlockTime;
	float tmpCountSec;
	AudioSource audioClic;

	public Color colorPick;

	public MeshRenderer[] bodys;
	public int[] matNumber;

	public bool canSession;
	bool colorPickActive;
	bool mapUnlocking;
	
	public void changeColor(int numbercar)
	{
		GarageAnalytics.ChangeColorAfterMessage(numbercar);
	}
	public void buyCar(int numbercar)
	{
		GarageAnalytics.buyCarAfterMessage(numbercar);
	}
	public void buyCarIAP(int numbercar)
	{
		GarageAnalytics.buyCarAfterMessageIAP(numbercar);
	}
	public void exitGarage()
	{
		GarageAnalytics.JustExitGarage();
	}
	void Awake()
	{
		
		if(!GarageAnalytics.visitedGarage)
		{
			GarageAnalytics.visitedGarage=true;
			PlayerPrefs.SetFloat("visitedGarage",1);
			PlayerPrefs.SetInt("VisitGarageCount",1);
		}
		else if(GarageAnalytics.visitedGarage)
		{
			int tmpVisitCount =PlayerPrefs.GetInt ("VisitGarageCount");
			tmpVisitCount++;
			PlayerPrefs.SetInt("VisitGarageCount",tmpVisitCount);
		}
		
		if(GarageAnalytics.startSession)
		{
			canSession=true;
		}
		
		audioClic=GameObject.Find("ClicButton").GetComponent<AudioSource>();
		
		TimeFirstLaunch = double.Parse(PlayerPrefs.GetString("secfirstlaunch", "0"));
		
		rotateView.y=UnityEngine.Random.Range(0,360);
		thisTransform=transform;
		distance=DistanceDefault;
		backwardUp=new Vector3(0,Mathf.Sin(AngleDefault*Mathf.PI/180),-1);
		backwardUp.Normalize();
		normalCam=Target+(backwardUp*distance);
		
		sizeColorPick=Screen.width*0.1f;
		sizeColorPickBig=sizeColorPick*2.5f;
		sizeColorPickBigDIV2=sizeColorPickBig*0.5f;
		paddingColorPick=sizeColorPick*0.2f;
		guiColorPick.pixelInset=new Rect(Screen.width-sizeColorPick-paddingColorPick,Screen.height-sizeColorPick-paddingColorPick,sizeColorPick,sizeColorPick);
		var sizeLock=sizeColorPick*0.5f;
		guiColorPickLock.pixelInset=new Rect(guiColorPick.pixelInset.x+sizeLock*0.5f,guiColorPick.pixelInset.y+sizeLock*0.5f,sizeLock,sizeLock);
		
		gameobjectLockColor.SetActive(false);
		gameobjectLockTime.SetActive(false);
		gameobjectLockDate.SetActive(false);
		gameObjectLockMap.SetActive(false);
		
		for(int i=0;i<allCars.Count;i++)
		{
			CarInfo carInfo=allCars[i].GetComponent<CarInfo>();
			var tmpR=PlayerPrefs.GetFloat("color-"+carInfo.ID+"-r",carInfo.defaultColor.r);
			var tmpG=PlayerPrefs.GetFloat("color-"+carInfo.ID+"-g",carInfo.defaultColor.g);
			var tmpB=PlayerPrefs.GetFloat("color-"+carInfo.ID+"-b",carInfo.defaultColor.b);
			carInfo.MainTexture.color=new Color(tmpR,tmpG,tmpB);
		}
	}
	
	
	void Start ()
	{
		
		Config.toMenu=true;
		
		if(!Config.muteAll){
			AudioListener.pause=false;
		}

		txtStars.text = FPLocalization.Instance.NumberToLocalizedString(Config.STARS.ToString());
		
		currentCar=Config.CAR-1;
		if(GarageAnalytics.heliName != 0)
		{
			currentCar=GarageAnalytics.heliName;
			GarageAnalytics.heliName=0;
		}

		for(int i=0;i<allCars.Count;i++)
		{
			if(currentCar==i)
			{
				allCars[i].SetActive(true);
				allPoints[i].sprite = pointOn;
			}
			else
			{
				allCars[i].SetActive(false);
				allPoints[i].sprite = pointOff;
			}
		}
		updateCarInfo();


		int launched = PlayerPrefs.GetInt("launchGarage", 0);
		if(launched <= 3)
		{
			PlayerPrefs.SetInt("launchGarage", launched+1);
			PlayerPrefs.Save();
		}

	}
	void OnEnable()
	{
		GetComponent<AudioSource>().time = Config.AudioTime;
		if(!GetComponent<AudioSource>().isPlaying)
		{
			if(Config.muteMusic == false)
			{
				GetComponent<AudioSource>().Play();
			}
		}
	}
	void OnApplicationPause(bool isPause)
	{
		if(!isPause)
		{
			if(Config.muteAll)
			{
				AudioListener.pause=true;
			}
		}
	}

	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			clickBack();
		}
		if(Input.GetMouseButtonDown(0) && guiColorPick.gameObject.activeSelf && guiColorPick.pixelInset.Contains(Input.mousePosition))
		{
			if(PlayerPrefs.GetInt("iap-color",1)==0)
			{
				gameobjectLockColor.SetActive(true);
			}
			else
			{
				colorPickActive=true;
				guiColorPick.pixelInset=new Rect(Screen.width-sizeColorPickBig-paddingColorPick,Screen.height-sizeColorPickBig-paddingColorPick,sizeColorPickBig,sizeColorPickBig);
				if(canSession)
				{
					changeColor(currentCar);
				}
			}
		}
		else if(colorPickActive && Input.GetMouseButtonUp(0))
		{
			colorPickActive=false;
			guiColorPick.pixelInset=new Rect(Screen.width-sizeColorPick-paddingColorPick,Screen.height-sizeColorPick-paddingColorPick,sizeColorPick,sizeColorPick);
		}
		else if(colorPickActive)
		{
			Vector2 tmpVector = new Vector2((Input.mousePosition.x-guiColorPick.pixelInset.x-sizeColorPickBigDIV2),(Input.mousePosition.y-guiColorPick.pixelInset.y-sizeColorPickBigDIV2));
			if(tmpVector.sqrMagnitude>sizeColorPickBigDIV2*sizeColorPickBigDIV2)
			{
				tmpVector=tmpVector.normalized*sizeColorPickBigDIV2*0.98f;
			}
			tmpVector.x/=sizeColorPickBigDIV2;
			tmpVector.y/=sizeColorPickBigDIV2;
			tmpVector.x=(tmpVector.x+1)/2;
			tmpVector.y=(tmpVector.y+1)/2;
			SetColor(txtColorPick.GetPixel(Mathf.RoundToInt(tmpVector.x*280f),Mathf.RoundToInt(tmpVector.y*280f)));
		}
		else if(Input.GetMouseButtonDown(0) && EventSystem.current.currentSelectedGameObject==null){
			
			demiTourOldX=Input.mousePosition.x;
			demiTourOldY=Input.mousePosition.y;
			previousX=demiTourOldX;
			previousY=demiTourOldY;
			leftClick=true;
			isRetourAngleNormal=false;
		}
		else if(Input.GetMouseButtonUp(0))
		{
			leftClick=false;
			isRetourAngleNormal=true;
		}
		
		
		if(leftClick)
		{
			float tmpX=Input.mousePosition.x - previousX;
			float tmpY=Input.mousePosition.y - previousY;
			if(previousY!=0){
				RotateView(-tmpY*TOUCH_SCALE_FACTOR*0.5f,tmpX*TOUCH_SCALE_FACTOR);
			}
			previousX=Input.mousePosition.x;
			previousY=Input.mousePosition.y;
			
		}
		
		if(carStep==1)
		{
			carCountScale+=Time.deltaTime*Speed;
			if(carCountScale>1.5f)
			{
				carStep=0;
				allCars[currentCar].transform.localScale=Vector3.one;
				allCars[currentCar+1].SetActive(false);
			}
			else
			{
				allCars[currentCar].transform.localScale=new Vector3(Mathf.Clamp01(carCountScale-0.5f),Mathf.Clamp01(carCountScale-0.5f),Mathf.Clamp01(carCountScale-0.5f));
				allCars[currentCar+1].transform.localScale=new Vector3(Mathf.Clamp01(1-carCountScale),Mathf.Clamp01(1-carCountScale),Mathf.Clamp01(1-carCountScale));	
			}
		}
		else if(carStep==2)
		{
			carCountScale+=Time.deltaTime*Speed;
			if(carCountScale>1.5f)
			{
				carStep=0;
				allCars[currentCar].transform.localScale=Vector3.one;
				allCars[currentCar-1].SetActive(false);
			}
			else
			{
				allCars[currentCar].transform.localScale=new Vector3(Mathf.Clamp01(carCountScale-0.5f),Mathf.Clamp01(carCountScale-0.5f),Mathf.Clamp01(carCountScale-0.5f));
				allCars[currentCar-1].transform.localScale=new Vector3(Mathf.Clamp01(1-carCountScale),Mathf.Clamp01(1-carCountScale),Mathf.Clamp01(1-carCountScale));	
			}
		}

		if(CalculUnlockTime)
		{
			tmpCountSec=tmpCountSec+Time.deltaTime;
			if(tmpCountSec>=1)
			{
				tmpCountSec=tmpCountSec-1;
				TimeLeft=TimeLeft-1;
				if(TimeLeft<=0)
				{
					updateCarInfo();
				}
			}
			TimeSpan timeSpan = TimeSpan.FromSeconds(TimeLeft);
			txtTimeUnlock.text=FPLocalization.Instance.NumberToLocalizedString(string.Format ("{0:D2} : {1:D2} : {2:D2}", (int)timeSpan.TotalHours,timeSpan.Minutes,timeSpan.Seconds));
		}
		
		
	}
	public void PreviousCar()
	{
		audioClic.Play();
		if(carStep!=0)
		{
			return;
		}
		
		currentCar=currentCar-1;
		if(currentCar<0)
		{
			currentCar=0;
		}
		else
		{
			carStep=1;
			carCountScale=0;
			allCars[currentCar].SetActive(true);
			allCars[currentCar].transform.localScale=Vector3.zero;
			allPoints[currentCar].sprite = pointOn;
			allPoints[currentCar+1].sprite = pointOff;
			updateCarInfo();
		}
		Debug.Log("this.currentCar "+currentCar);
		if(currentCar == 12 || currentCar == 13 || currentCar == 14)
		{
			image.SetActive(false);
		}
		else
		{
			image.SetActive(true);
		}
		
	}
	public void NextCar()
	{
		audioClic.Play();
		if(carStep!=0)
		{
			return;
		}
		
		currentCar=currentCar+1;
		if(currentCar>=allCars.Count)
		{
			currentCar=allCars.Count-1;
		}
		else
		{
			carStep=2;
			carCountScale=0;
			allCars[currentCar].SetActive(true);
			allCars[currentCar].transform.localScale=Vector3.zero;
			allPoints[currentCar].sprite = pointOn;
			allPoints[currentCar-1].sprite = pointOff;
			updateCarInfo();
		}
		Debug.Log("this.currentCar "+currentCar);
		if(currentCar == 12 || currentCar == 13 || currentCar == 14)
		{
			image.SetActive(false);
		}
		else
		{
			image.SetActive(true);
		}
	}
	void updateCarInfo()
	{
		CancelInvoke();
		
		CalculUnlockTime=false;
		
		gameobjectLock.SetActive(false);
		gameobjectLockTime.SetActive(false);
		gameobjectLockDate.SetActive(false);
		gameObjectLockMap.SetActive(false);
		CarInfo myCurrentCar=allCars[currentCar].GetComponent<CarInfo>();
		if(myCurrentCar.canColor)
		{
			guiColorPick.gameObject.SetActive(true);
		}
		else
		{
			guiColorPick.gameObject.SetActive(false);
		}

		progressAcc.Value = myCurrentCar.Acc100;
		progressSpeed.Value = myCurrentCar.Speed100;
		progressHand.Value = myCurrentCar.Hand100;
		int tmpPlaneID = currentCar + 1;
		carName.text = FPLocalization.Instance.GetTS("heli_" + tmpPlaneID);
		
		txtStarU.text = FPLocalization.Instance.GetTS("or")+" "+FPLocalization.Instance.NumberToLocalizedString(myCurrentCar.StarToUnlock.ToString());
		
		int iap=PlayerPrefs.GetInt("iap-"+myCurrentCar.ID,0);
		if(myCurrentCar.CompleteMapUnlock)
		{
			mapUnlocking=true;
			if(myCurrentCar.mapNubmerUnlock == 1)
			{
				txtMapUnlock.text = FPLocalization.Instance.GetTS("map_unlock_p2");
				if(checkCompleteLevels.map1Complete == false)
				{
					delayLockMapTrue();
				}
				else
				{
					Config.CAR=currentCar+1;
					Config.COLORCAR=myCurrentCar.MainTexture.color;
					PlayerPrefs.SetInt("car",Config.CAR);
					PlayerPrefs.SetFloat("color-r",Config.COLORCAR.r);
					PlayerPrefs.SetFloat("color-g",Config.COLORCAR.g);
					PlayerPrefs.SetFloat("color-b",Config.COLORCAR.b);
					PlayerPrefs.Save();
				}
			}
			else
			{
				txtMapUnlock.text = FPLocalization.Instance.GetTS("map_unlock_p3");
				if(checkCompleteLevels.map2Complete == false)
				{
					delayLockMapTrue();
				}
				else
				{
					Config.CAR=currentCar+1;
					Config.COLORCAR=myCurrentCar.MainTexture.color;
					PlayerPrefs.SetInt("car",Config.CAR);
					PlayerPrefs.SetFloat("color-r",Config.COLORCAR.r);
					PlayerPrefs.SetFloat("color-g",Config.COLORCAR.g);
					PlayerPrefs.SetFloat("color-b",Config.COLORCAR.b);
					PlayerPrefs.Save();
				}
			}
		}
		else if(myCurrentCar.TimeToUnlock)
		{
			TimeNow= (DateTime.UtcNow - new DateTime(2010, 1, 1)).TotalSeconds;
			
			TimeLeft=TimeNow-TimeFirstLaunch;
			
			var tmpDay=myCurrentCar.TimeToUnlockDay*(86400*2);
			
			if(TimeLeft>tmpDay)
			{
				
				Config.CAR=currentCar+1;
				Config.COLORCAR=myCurrentCar.MainTexture.color;
				PlayerPrefs.SetInt("car",Config.CAR);
				PlayerPrefs.SetFloat("color-r",Config.COLORCAR.r);
				PlayerPrefs.SetFloat("color-g",Config.COLORCAR.g);
				PlayerPrefs.SetFloat("color-b",Config.COLORCAR.b);
				PlayerPrefs.Save();
			}
			else
			{
				
				TimeLeft=tmpDay-TimeLeft;
				CalculUnlockTime=true;
				tmpCountSec=0;
				
				Invoke("delayLockTimeTrue", 0.18f);
			}
			
		}
		else if(myCurrentCar.DateToUnlock)
		{
			
			Invoke("delayLockDateTrue", 0.18f);
		}
		else if(myCurrentCar.StarToUnlock ==0 || iap==1)
		{
			Config.CAR=currentCar+1;
			Config.COLORCAR=myCurrentCar.MainTexture.color;
			PlayerPrefs.SetInt("car",Config.CAR);
			PlayerPrefs.SetFloat("color-r",Config.COLORCAR.r);
			PlayerPrefs.SetFloat("color-g",Config.COLORCAR.g);
			PlayerPrefs.SetFloat("color-b",Config.COLORCAR.b);
			PlayerPrefs.Save();
		}
		else
		{
			Invoke("delayLockTrue", 0.18f);
		}
		
		
		if(PlayerPrefs.GetInt("iap-color",1)==0)
		{
			guiColorPickLock.gameObject.SetActive(true);
		}
		else
		{
			guiColorPickLock.gameObject.SetActive(false);
		}


		
		gameobjectLockColor.SetActive(false);
	}
	void delayLockTrue()
	{
		gameobjectLock.SetActive(true);
		gameObjectLockMap.SetActive(false);
		starUnlock.SetActive(true);
	}
	void delayLockTimeTrue()
	{
		gameobjectLockTime.SetActive(true);
	}
	void delayLockDateTrue()
	{
		gameobjectLockDate.SetActive(true);
	}
	void delayLockMapTrue()
	{
		gameObjectLockMap.SetActive(true);
		starUnlock.SetActive(false);
		gameobjectLock.SetActive(true);
	}
	
	void LateUpdate()
	{
		if(isRetourAngleNormal)
		{
			rotateView.y+=Time.deltaTime*10*lastSens;
		}

		
		currentRotation=Quaternion.Euler(rotateView.x,rotateView.y,rotateView.z);
		normalCam=Target+(currentRotation*backwardUp*distance);
		thisTransform.position=normalCam;	
		thisTransform.LookAt(Target);
	}

	void RotateView(float x ,float y)
	{
		
		if(y>0)
		{
			lastSens=1;
		}
		else if(y<0)
		{
			lastSens=-1;
		}
		rotateView+=new Vector3(x,y,0);
		rotateView.x=Mathf.Clamp(rotateView.x,minAngle.x,minAngle.y);
		
		
	}
	
	public void clickBack()
	{
		if(canSession)
		{
			exitGarage();
			GarageAnalytics.startSession = false;
		}

		if (GetComponent<AudioSource>().isPlaying)
		{
			Config.AudioTime = GetComponent<AudioSource>().time;
		}
		GetComponent<AudioSource>().Stop();
		
		SceneManager.LoadScene("Menu");
	}
	
	public void clickPlay()
	{
		if (GetComponent<AudioSource>().isPlaying)
		{
			Config.AudioTime = GetComponent<AudioSource>().time;
		}
		GetComponent<AudioSource>().Stop();
		SceneManager.LoadScene("FreeFlight");
	}
	public void clickBuyCar()
	{
	}

	public void BuyBuyCallBack()
	{
		CarInfo tmpCarInfo=allCars[currentCar].GetComponent<CarInfo>();
		retourPurchaseOK(tmpCarInfo.ID);
		PlayerPrefs.SetInt("stars",Config.STARS);
		PlayerPrefs.Save();
	}


	public void clickStarCar()
	{
		audioClic.Play();

		if(currentCar == 13 || currentCar == 14 || currentCar == 12)
		{

			#if !UNITY_WEBGL
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using(AndroidJavaObject javaObject = jc.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					javaObject.Call("BuyBuy");
				}
			}
			#endif
		}
		else
		{
			CarInfo tmpCarInfo = allCars[currentCar].GetComponent<CarInfo>();
			if(Config.STARS >= tmpCarInfo.StarToUnlock)
			{
				Config.STARS = Config.STARS - tmpCarInfo.StarToUnlock;
				txtStars.text = FPLocalization.Instance.NumberToLocalizedString(Config.STARS.ToString());
				retourPurchaseOK(tmpCarInfo.ID);
				PlayerPrefs.SetInt("stars",Config.STARS);
                PlayerPrefs.Save();
			}
			else
			{
				Config.myToast.showToast(FPLocalization.Instance.GetTS("need_stars"));
			}

			if(canSession)
			{
				buyCar(currentCar);
			}
		}
	}

	public void Buy()
	{
		#if !UNITY_WEBGL
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using(AndroidJavaObject javaObject = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				javaObject.Call("BuyAll");
			}
		}
		#endif
		BuyALL.SetActive (false);
	}

	public void BuyAllCallBack()
	{
		for(int i=0;i<allCars.Count;i++)
		{
			CarInfo tmpCarInfo=allCars[i].GetComponent<CarInfo>();
			retourPurchaseOK(tmpCarInfo.ID);
		}
	}

	public void clickUpdateGame()
	{
		audioClic.Play();
		Application.OpenURL("market://details?id="+Config.BundleID);
	}
	
	
	public void retourPurchaseOK(string sku)
	{
		if(sku=="color")
		{
			gameobjectLockColor.SetActive(false);
			guiColorPickLock.gameObject.SetActive(false);
			PlayerPrefs.SetInt("iap-color",1);
			PlayerPrefs.Save();
		}
		else
		{
			Config.CAR=currentCar+1;
			CarInfo tmpCarInfo=allCars[currentCar].gameObject.GetComponent<CarInfo>();
			Config.COLORCAR=tmpCarInfo.MainTexture.color;
			PlayerPrefs.SetInt("car",Config.CAR);
			PlayerPrefs.SetFloat("color-r",Config.COLORCAR.r);
			PlayerPrefs.SetFloat("color-g",Config.COLORCAR.g);
			PlayerPrefs.SetFloat("color-b",Config.COLORCAR.b);
			PlayerPrefs.Save();
			gameobjectLock.SetActive(false);
			PlayerPrefs.SetInt("iap-"+sku,1);
			PlayerPrefs.Save();
		}
	}
	public void SetColor(Color color)
	{
		CarInfo tmpCarInfo=allCars[currentCar].gameObject.GetComponent<CarInfo>();
		tmpCarInfo.MainTexture.color=color;
		PlayerPrefs.SetFloat("color-"+tmpCarInfo.ID+"-r",color.r);
		PlayerPrefs.SetFloat("color-"+tmpCarInfo.ID+"-g",color.g);
		PlayerPrefs.SetFloat("color-"+tmpCarInfo.ID+"-b",color.b);
		Config.COLORCAR=color;
		colorPick=color;
		PlayerPrefs.SetFloat("color-r",color.r);
		PlayerPrefs.SetFloat("color-g",color.g);
		PlayerPrefs.SetFloat("color-b",color.b);
		PlayerPrefs.Save();
		
	}
}
