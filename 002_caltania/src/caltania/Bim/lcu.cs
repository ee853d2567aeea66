/*
 * Numbered string accessors backed by a lookup: each public static method reads Cache at its own
 * index, and only when that entry is null does it call DecodeString with the same index and two
 * fixed integers. Across the run the integer pairs form one unbroken chain, because the second
 * argument of every call equals the second plus third argument of the call before it. The chain
 * runs from 98196 at index 4068 up to 101031 with 12 at index 4224. The methods share no state
 * except Cache, and none of them depends on another having been called first.
 */
namespace Resources
{
    internal partial class StringTable
    {
        /// <summary>
        /// Index 4068 opens this run with 98196 and 5. Their sum, 98196 + 5 = 98201, is the second
        /// argument of index 4069, and each later pair follows the same sum rule.
        /// </summary>
        public static string ResourceString4068()
        {
            return Cache[4068] ?? DecodeString(4068, 98196, 5);
        }

        /// <summary>
        /// The ?? operator returns a non-null Cache[4069] as it stands, so DecodeString runs only
        /// on the null path. The 98201 here is 98196 + 5 from the method above, and 98201 + 11 =
        /// 98212 starts index 4070.
        /// </summary>
        public static string ResourceString4069()
        {
            return Cache[4069] ?? DecodeString(4069, 98201, 11);
        }

        /// <summary>
        /// Each method repeats its own number in three places: the method name, the Cache index and
        /// DecodeString's first argument. A copied method that updates only some of these would
        /// read one slot but pass a different index.
        /// </summary>
        public static string ResourceString4070()
        {
            return Cache[4070] ?? DecodeString(4070, 98212, 15);
        }

        /// <summary>
        /// Index 4071 starts at 98227, which is 98212 + 15 from 4070. It takes 23, so the next
        /// start is 98227 + 23 = 98250.
        /// </summary>
        public static string ResourceString4071()
        {
            return Cache[4071] ?? DecodeString(4071, 98227, 23);
        }

        public static string ResourceString4072()
        {
            return Cache[4072] ?? DecodeString(4072, 98250, 16);
        }

        public static string ResourceString4073()
        {
            return Cache[4073] ?? DecodeString(4073, 98266, 20);
        }

        public static string ResourceString4074()
        {
            return Cache[4074] ?? DecodeString(4074, 98286, 17);
        }

        public static string ResourceString4075()
        {
            return Cache[4075] ?? DecodeString(4075, 98303, 13);
        }

        /// <summary>
        /// Index 4076 has 8, one of the smaller third arguments: 98316 + 8 = 98324, which is where
        /// 4077 begins.
        /// </summary>
        public static string ResourceString4076()
        {
            return Cache[4076] ?? DecodeString(4076, 98316, 8);
        }

        public static string ResourceString4077()
        {
            return Cache[4077] ?? DecodeString(4077, 98324, 19);
        }

        public static string ResourceString4078()
        {
            return Cache[4078] ?? DecodeString(4078, 98343, 23);
        }

        public static string ResourceString4079()
        {
            return Cache[4079] ?? DecodeString(4079, 98366, 11);
        }

        public static string ResourceString4080()
        {
            return Cache[4080] ?? DecodeString(4080, 98377, 19);
        }

        public static string ResourceString4081()
        {
            return Cache[4081] ?? DecodeString(4081, 98396, 18);
        }

        public static string ResourceString4082()
        {
            return Cache[4082] ?? DecodeString(4082, 98414, 13);
        }

        public static string ResourceString4083()
        {
            return Cache[4083] ?? DecodeString(4083, 98427, 17);
        }

        /// <summary>
        /// Index 4084 takes only 2, so 4085 starts at 98444 + 2 = 98446. Every start here still
        /// follows from the call before it.
        /// </summary>
        public static string ResourceString4084()
        {
            return Cache[4084] ?? DecodeString(4084, 98444, 2);
        }

        public static string ResourceString4085()
        {
            return Cache[4085] ?? DecodeString(4085, 98446, 24);
        }

        public static string ResourceString4086()
        {
            return Cache[4086] ?? DecodeString(4086, 98470, 23);
        }

        public static string ResourceString4087()
        {
            return Cache[4087] ?? DecodeString(4087, 98493, 11);
        }

        /// <summary>
        /// Indices 4088 through 4091 all take 2, so their second arguments step 98504, 98506, 98508
        /// and 98510, and 4092 then begins at 98512.
        /// </summary>
        public static string ResourceString4088()
        {
            return Cache[4088] ?? DecodeString(4088, 98504, 2);
        }

        public static string ResourceString4089()
        {
            return Cache[4089] ?? DecodeString(4089, 98506, 2);
        }

        public static string ResourceString4090()
        {
            return Cache[4090] ?? DecodeString(4090, 98508, 2);
        }

        public static string ResourceString4091()
        {
            return Cache[4091] ?? DecodeString(4091, 98510, 2);
        }

        public static string ResourceString4092()
        {
            return Cache[4092] ?? DecodeString(4092, 98512, 19);
        }

        public static string ResourceString4093()
        {
            return Cache[4093] ?? DecodeString(4093, 98531, 18);
        }

        public static string ResourceString4094()
        {
            return Cache[4094] ?? DecodeString(4094, 98549, 17);
        }

        public static string ResourceString4095()
        {
            return Cache[4095] ?? DecodeString(4095, 98566, 17);
        }

        public static string ResourceString4096()
        {
            return Cache[4096] ?? DecodeString(4096, 98583, 9);
        }

        /// <summary>
        /// Index 4097 takes 27, moving the start from 98592 to 98619 for the method below.
        /// </summary>
        public static string ResourceString4097()
        {
            return Cache[4097] ?? DecodeString(4097, 98592, 27);
        }

        /// <summary>
        /// The 110 here is the largest third argument in the class. It moves the next start from
        /// 98619 to 98729, which is exactly where index 4099 picks up.
        /// </summary>
        public static string ResourceString4098()
        {
            return Cache[4098] ?? DecodeString(4098, 98619, 110);
        }

        public static string ResourceString4099()
        {
            return Cache[4099] ?? DecodeString(4099, 98729, 9);
        }

        public static string ResourceString4100()
        {
            return Cache[4100] ?? DecodeString(4100, 98738, 20);
        }

        public static string ResourceString4101()
        {
            return Cache[4101] ?? DecodeString(4101, 98758, 16);
        }

        public static string ResourceString4102()
        {
            return Cache[4102] ?? DecodeString(4102, 98774, 30);
        }

        /// <summary>
        /// Indices 4102 and 4103 take 30 and 32: 98774 + 30 = 98804, and 98804 + 32 = 98836 starts
        /// 4104.
        /// </summary>
        public static string ResourceString4103()
        {
            return Cache[4103] ?? DecodeString(4103, 98804, 32);
        }

        public static string ResourceString4104()
        {
            return Cache[4104] ?? DecodeString(4104, 98836, 7);
        }

        public static string ResourceString4105()
        {
            return Cache[4105] ?? DecodeString(4105, 98843, 9);
        }

        public static string ResourceString4106()
        {
            return Cache[4106] ?? DecodeString(4106, 98852, 23);
        }

        /// <summary>
        /// Index 4107 takes 33, so 98875 + 33 = 98908 is the start of 4108.
        /// </summary>
        public static string ResourceString4107()
        {
            return Cache[4107] ?? DecodeString(4107, 98875, 33);
        }

        public static string ResourceString4108()
        {
            return Cache[4108] ?? DecodeString(4108, 98908, 8);
        }

        /// <summary>
        /// Index 4109 has the smallest third argument in the class, 1, so 4110 begins at 98917, one
        /// past this method's 98916.
        /// </summary>
        public static string ResourceString4109()
        {
            return Cache[4109] ?? DecodeString(4109, 98916, 1);
        }

        public static string ResourceString4110()
        {
            return Cache[4110] ?? DecodeString(4110, 98917, 5);
        }

        public static string ResourceString4111()
        {
            return Cache[4111] ?? DecodeString(4111, 98922, 8);
        }

        public static string ResourceString4112()
        {
            return Cache[4112] ?? DecodeString(4112, 98930, 16);
        }

        public static string ResourceString4113()
        {
            return Cache[4113] ?? DecodeString(4113, 98946, 14);
        }

        public static string ResourceString4114()
        {
            return Cache[4114] ?? DecodeString(4114, 98960, 12);
        }

        public static string ResourceString4115()
        {
            return Cache[4115] ?? DecodeString(4115, 98972, 19);
        }

        public static string ResourceString4116()
        {
            return Cache[4116] ?? DecodeString(4116, 98991, 19);
        }

        /// <summary>
        /// Index 4117 takes 31: 99010 + 31 = 99041, the second argument of 4118.
        /// </summary>
        public static string ResourceString4117()
        {
            return Cache[4117] ?? DecodeString(4117, 99010, 31);
        }

        public static string ResourceString4118()
        {
            return Cache[4118] ?? DecodeString(4118, 99041, 10);
        }

        /// <summary>
        /// Indices 4119 and 4120 take 25 and 31, giving 99051 + 25 = 99076 and 99076 + 31 = 99107
        /// for the next two starts.
        /// </summary>
        public static string ResourceString4119()
        {
            return Cache[4119] ?? DecodeString(4119, 99051, 25);
        }

        public static string ResourceString4120()
        {
            return Cache[4120] ?? DecodeString(4120, 99076, 31);
        }

        /// <summary>
        /// Indices 4121 and 4135 both take 46. Here 99107 + 46 = 99153 starts 4122, and further on
        /// 99310 + 46 = 99356 starts 4136.
        /// </summary>
        public static string ResourceString4121()
        {
            return Cache[4121] ?? DecodeString(4121, 99107, 46);
        }

        public static string ResourceString4122()
        {
            return Cache[4122] ?? DecodeString(4122, 99153, 17);
        }

        public static string ResourceString4123()
        {
            return Cache[4123] ?? DecodeString(4123, 99170, 7);
        }

        public static string ResourceString4124()
        {
            return Cache[4124] ?? DecodeString(4124, 99177, 8);
        }

        public static string ResourceString4125()
        {
            return Cache[4125] ?? DecodeString(4125, 99185, 16);
        }

        public static string ResourceString4126()
        {
            return Cache[4126] ?? DecodeString(4126, 99201, 8);
        }

        public static string ResourceString4127()
        {
            return Cache[4127] ?? DecodeString(4127, 99209, 22);
        }

        public static string ResourceString4128()
        {
            return Cache[4128] ?? DecodeString(4128, 99231, 12);
        }

        public static string ResourceString4129()
        {
            return Cache[4129] ?? DecodeString(4129, 99243, 11);
        }

        public static string ResourceString4130()
        {
            return Cache[4130] ?? DecodeString(4130, 99254, 13);
        }

        public static string ResourceString4131()
        {
            return Cache[4131] ?? DecodeString(4131, 99267, 10);
        }

        public static string ResourceString4132()
        {
            return Cache[4132] ?? DecodeString(4132, 99277, 7);
        }

        public static string ResourceString4133()
        {
            return Cache[4133] ?? DecodeString(4133, 99284, 7);
        }

        public static string ResourceString4134()
        {
            return Cache[4134] ?? DecodeString(4134, 99291, 19);
        }

        public static string ResourceString4135()
        {
            return Cache[4135] ?? DecodeString(4135, 99310, 46);
        }

        public static string ResourceString4136()
        {
            return Cache[4136] ?? DecodeString(4136, 99356, 11);
        }

        /// <summary>
        /// Indices 4136 through 4138 each take 11, so their starts run 99356, 99367 and 99378, and
        /// 4139 begins at 99389.
        /// </summary>
        public static string ResourceString4137()
        {
            return Cache[4137] ?? DecodeString(4137, 99367, 11);
        }

        public static string ResourceString4138()
        {
            return Cache[4138] ?? DecodeString(4138, 99378, 11);
        }

        public static string ResourceString4139()
        {
            return Cache[4139] ?? DecodeString(4139, 99389, 15);
        }

        public static string ResourceString4140()
        {
            return Cache[4140] ?? DecodeString(4140, 99404, 8);
        }

        public static string ResourceString4141()
        {
            return Cache[4141] ?? DecodeString(4141, 99412, 8);
        }

        public static string ResourceString4142()
        {
            return Cache[4142] ?? DecodeString(4142, 99420, 18);
        }

        /// <summary>
        /// Index 4143 takes 2 again: 99438 + 2 = 99440 starts 4144.
        /// </summary>
        public static string ResourceString4143()
        {
            return Cache[4143] ?? DecodeString(4143, 99438, 2);
        }

        public static string ResourceString4144()
        {
            return Cache[4144] ?? DecodeString(4144, 99440, 6);
        }

        public static string ResourceString4145()
        {
            return Cache[4145] ?? DecodeString(4145, 99446, 10);
        }

        public static string ResourceString4146()
        {
            return Cache[4146] ?? DecodeString(4146, 99456, 9);
        }

        public static string ResourceString4147()
        {
            return Cache[4147] ?? DecodeString(4147, 99465, 4);
        }

        public static string ResourceString4148()
        {
            return Cache[4148] ?? DecodeString(4148, 99469, 13);
        }

        public static string ResourceString4149()
        {
            return Cache[4149] ?? DecodeString(4149, 99482, 12);
        }

        /// <summary>
        /// Index 4150 takes 3, so 99494 + 3 = 99497. That start is shared by the long entry 4151
        /// below.
        /// </summary>
        public static string ResourceString4150()
        {
            return Cache[4150] ?? DecodeString(4150, 99494, 3);
        }

        /// <summary>
        /// Index 4151 takes 55, so the next start is 99497 + 55 = 99552.
        /// </summary>
        public static string ResourceString4151()
        {
            return Cache[4151] ?? DecodeString(4151, 99497, 55);
        }

        public static string ResourceString4152()
        {
            return Cache[4152] ?? DecodeString(4152, 99552, 13);
        }

        /// <summary>
        /// Indices 4153 and 4154 take 44 and 35: 99565 + 44 = 99609, and 99609 + 35 = 99644 for
        /// 4155.
        /// </summary>
        public static string ResourceString4153()
        {
            return Cache[4153] ?? DecodeString(4153, 99565, 44);
        }

        public static string ResourceString4154()
        {
            return Cache[4154] ?? DecodeString(4154, 99609, 35);
        }

        public static string ResourceString4155()
        {
            return Cache[4155] ?? DecodeString(4155, 99644, 9);
        }

        public static string ResourceString4156()
        {
            return Cache[4156] ?? DecodeString(4156, 99653, 11);
        }

        /// <summary>
        /// Index 4157 takes 37: 99664 + 37 = 99701 starts 4158.
        /// </summary>
        public static string ResourceString4157()
        {
            return Cache[4157] ?? DecodeString(4157, 99664, 37);
        }

        public static string ResourceString4158()
        {
            return Cache[4158] ?? DecodeString(4158, 99701, 5);
        }

        public static string ResourceString4159()
        {
            return Cache[4159] ?? DecodeString(4159, 99706, 16);
        }

        public static string ResourceString4160()
        {
            return Cache[4160] ?? DecodeString(4160, 99722, 14);
        }

        public static string ResourceString4161()
        {
            return Cache[4161] ?? DecodeString(4161, 99736, 19);
        }

        public static string ResourceString4162()
        {
            return Cache[4162] ?? DecodeString(4162, 99755, 3);
        }

        public static string ResourceString4163()
        {
            return Cache[4163] ?? DecodeString(4163, 99758, 23);
        }

        /// <summary>
        /// Index 4164 takes 59, so the start jumps from 99781 to 99840 for 4165.
        /// </summary>
        public static string ResourceString4164()
        {
            return Cache[4164] ?? DecodeString(4164, 99781, 59);
        }

        public static string ResourceString4165()
        {
            return Cache[4165] ?? DecodeString(4165, 99840, 19);
        }

        public static string ResourceString4166()
        {
            return Cache[4166] ?? DecodeString(4166, 99859, 20);
        }

        public static string ResourceString4167()
        {
            return Cache[4167] ?? DecodeString(4167, 99879, 19);
        }

        public static string ResourceString4168()
        {
            return Cache[4168] ?? DecodeString(4168, 99898, 6);
        }

        public static string ResourceString4169()
        {
            return Cache[4169] ?? DecodeString(4169, 99904, 18);
        }

        public static string ResourceString4170()
        {
            return Cache[4170] ?? DecodeString(4170, 99922, 8);
        }

        public static string ResourceString4171()
        {
            return Cache[4171] ?? DecodeString(4171, 99930, 22);
        }

        public static string ResourceString4172()
        {
            return Cache[4172] ?? DecodeString(4172, 99952, 32);
        }

        public static string ResourceString4173()
        {
            return Cache[4173] ?? DecodeString(4173, 99984, 12);
        }

        /// <summary>
        /// Index 4174 starts at 99996 and takes 22, so 4175 starts at 100018. This is the first
        /// start above 100000, and the same sum rule carries on past that point.
        /// </summary>
        public static string ResourceString4174()
        {
            return Cache[4174] ?? DecodeString(4174, 99996, 22);
        }

        public static string ResourceString4175()
        {
            return Cache[4175] ?? DecodeString(4175, 100018, 13);
        }

        public static string ResourceString4176()
        {
            return Cache[4176] ?? DecodeString(4176, 100031, 5);
        }

        public static string ResourceString4177()
        {
            return Cache[4177] ?? DecodeString(4177, 100036, 31);
        }

        public static string ResourceString4178()
        {
            return Cache[4178] ?? DecodeString(4178, 100067, 13);
        }

        public static string ResourceString4179()
        {
            return Cache[4179] ?? DecodeString(4179, 100080, 15);
        }

        public static string ResourceString4180()
        {
            return Cache[4180] ?? DecodeString(4180, 100095, 20);
        }

        public static string ResourceString4181()
        {
            return Cache[4181] ?? DecodeString(4181, 100115, 22);
        }

        public static string ResourceString4182()
        {
            return Cache[4182] ?? DecodeString(4182, 100137, 8);
        }

        /// <summary>
        /// Index 4183 takes 41: 100145 + 41 = 100186 starts 4184.
        /// </summary>
        public static string ResourceString4183()
        {
            return Cache[4183] ?? DecodeString(4183, 100145, 41);
        }

        public static string ResourceString4184()
        {
            return Cache[4184] ?? DecodeString(4184, 100186, 18);
        }

        public static string ResourceString4185()
        {
            return Cache[4185] ?? DecodeString(4185, 100204, 19);
        }

        public static string ResourceString4186()
        {
            return Cache[4186] ?? DecodeString(4186, 100223, 26);
        }

        /// <summary>
        /// Indices 4187 and 4188 take 51 and 35: 100249 + 51 = 100300, and 100300 + 35 = 100335 for
        /// 4189.
        /// </summary>
        public static string ResourceString4187()
        {
            return Cache[4187] ?? DecodeString(4187, 100249, 51);
        }

        public static string ResourceString4188()
        {
            return Cache[4188] ?? DecodeString(4188, 100300, 35);
        }

        public static string ResourceString4189()
        {
            return Cache[4189] ?? DecodeString(4189, 100335, 6);
        }

        public static string ResourceString4190()
        {
            return Cache[4190] ?? DecodeString(4190, 100341, 4);
        }

        public static string ResourceString4191()
        {
            return Cache[4191] ?? DecodeString(4191, 100345, 6);
        }

        public static string ResourceString4192()
        {
            return Cache[4192] ?? DecodeString(4192, 100351, 8);
        }

        public static string ResourceString4193()
        {
            return Cache[4193] ?? DecodeString(4193, 100359, 7);
        }

        /// <summary>
        /// Index 4194 takes 30: 100366 + 30 = 100396 starts 4195.
        /// </summary>
        public static string ResourceString4194()
        {
            return Cache[4194] ?? DecodeString(4194, 100366, 30);
        }

        public static string ResourceString4195()
        {
            return Cache[4195] ?? DecodeString(4195, 100396, 9);
        }

        public static string ResourceString4196()
        {
            return Cache[4196] ?? DecodeString(4196, 100405, 17);
        }

        public static string ResourceString4197()
        {
            return Cache[4197] ?? DecodeString(4197, 100422, 24);
        }

        /// <summary>
        /// Index 4198 takes 61, so 100446 + 61 = 100507 is the start of 4199.
        /// </summary>
        public static string ResourceString4198()
        {
            return Cache[4198] ?? DecodeString(4198, 100446, 61);
        }

        public static string ResourceString4199()
        {
            return Cache[4199] ?? DecodeString(4199, 100507, 4);
        }

        public static string ResourceString4200()
        {
            return Cache[4200] ?? DecodeString(4200, 100511, 6);
        }

        /// <summary>
        /// Indices 4201, 4202 and 4203 take 67, 72 and 57, stepping the start 100517, 100584,
        /// 100656 and then 100713 for 4204.
        /// </summary>
        public static string ResourceString4201()
        {
            return Cache[4201] ?? DecodeString(4201, 100517, 67);
        }

        public static string ResourceString4202()
        {
            return Cache[4202] ?? DecodeString(4202, 100584, 72);
        }

        public static string ResourceString4203()
        {
            return Cache[4203] ?? DecodeString(4203, 100656, 57);
        }

        public static string ResourceString4204()
        {
            return Cache[4204] ?? DecodeString(4204, 100713, 17);
        }

        public static string ResourceString4205()
        {
            return Cache[4205] ?? DecodeString(4205, 100730, 21);
        }

        /// <summary>
        /// Index 4206 takes 33: 100751 + 33 = 100784 starts 4207.
        /// </summary>
        public static string ResourceString4206()
        {
            return Cache[4206] ?? DecodeString(4206, 100751, 33);
        }

        public static string ResourceString4207()
        {
            return Cache[4207] ?? DecodeString(4207, 100784, 10);
        }

        public static string ResourceString4208()
        {
            return Cache[4208] ?? DecodeString(4208, 100794, 24);
        }

        public static string ResourceString4209()
        {
            return Cache[4209] ?? DecodeString(4209, 100818, 19);
        }

        public static string ResourceString4210()
        {
            return Cache[4210] ?? DecodeString(4210, 100837, 12);
        }

        public static string ResourceString4211()
        {
            return Cache[4211] ?? DecodeString(4211, 100849, 8);
        }

        /// <summary>
        /// Index 4212 takes 27, so 4213 begins at 100857 + 27 = 100884.
        /// </summary>
        public static string ResourceString4212()
        {
            return Cache[4212] ?? DecodeString(4212, 100857, 27);
        }

        public static string ResourceString4213()
        {
            return Cache[4213] ?? DecodeString(4213, 100884, 9);
        }

        public static string ResourceString4214()
        {
            return Cache[4214] ?? DecodeString(4214, 100893, 8);
        }

        public static string ResourceString4215()
        {
            return Cache[4215] ?? DecodeString(4215, 100901, 11);
        }

        public static string ResourceString4216()
        {
            return Cache[4216] ?? DecodeString(4216, 100912, 19);
        }

        public static string ResourceString4217()
        {
            return Cache[4217] ?? DecodeString(4217, 100931, 13);
        }

        public static string ResourceString4218()
        {
            return Cache[4218] ?? DecodeString(4218, 100944, 14);
        }

        public static string ResourceString4219()
        {
            return Cache[4219] ?? DecodeString(4219, 100958, 11);
        }

        public static string ResourceString4220()
        {
            return Cache[4220] ?? DecodeString(4220, 100969, 17);
        }

        public static string ResourceString4221()
        {
            return Cache[4221] ?? DecodeString(4221, 100986, 13);
        }

        /// <summary>
        /// Indices 4222 and 4223 both take 16: 100999 + 16 = 101015, and 101015 + 16 = 101031.
        /// </summary>
        public static string ResourceString4222()
        {
            return Cache[4222] ?? DecodeString(4222, 100999, 16);
        }

        public static string ResourceString4223()
        {
            return Cache[4223] ?? DecodeString(4223, 101015, 16);
        }

        /// <summary>
        /// Index 4224 closes the run at 101031 with 12. A following index that kept the same sum
        /// rule would start at 101043.
        /// </summary>
        public static string ResourceString4224()
        {
            return Cache[4224] ?? DecodeString(4224, 101031, 12);
        }
    }
}
