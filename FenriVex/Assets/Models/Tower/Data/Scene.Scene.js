{
 "Binary": false,
 "Name": "Tower",
 "BoundingBox": [
  -1.2,
  -1,
  -1.2,
  1.2,
  2.5,
  1.2
 ],
 "Appearances": [
  {
   "Name": "Stone",
   "Color": [
    0.75,
    0.7,
    0.6,
    1
   ],
   "AmbientIntensity": 1,
   "DiffuseIntensity": 1,
   "SpecularIntensity": 0.3
  },
  {
   "Name": "Roof",
   "Color": [
    0.7,
    0.2,
    0.15,
    1
   ],
   "AmbientIntensity": 1,
   "DiffuseIntensity": 1,
   "SpecularIntensity": 0.3
  }
 ],
 "Instances": [
  {
   "Id": 1,
   "Name": "Tower",
   "ComponentType": 0,
   "Instances": [
    {
     "Id": 2,
     "Name": "Block",
     "ComponentType": 1
    },
    {
     "Id": 3,
     "Name": "Roof",
     "ComponentType": 1,
     "Appearance": "Roof",
     "Transform": [
      1,
      0,
      0,
      0,
      0,
      1,
      0,
      0,
      0,
      0,
      1,
      0,
      0,
      1,
      0,
      1
     ]
    }
   ]
  }
 ]
}