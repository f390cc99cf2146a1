AssetBundle
clip hi 2.5
clip good 2.5
clip giveFive 2.5
clip book 2.5
clip tell 2.5
clip kontur 2.5
clip help 2.5
clip dontworry 2.5
clip next 2.5
