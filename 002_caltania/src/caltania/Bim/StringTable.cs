using System.Text;

namespace Resources
{
    /// <summary>
    /// The string table's core: the literals that the obfuscator moved out of the code. Indices 4068..4224 are read
    /// through <see cref="DecodeString"/> (lcu.cs); every other literal is a one-line accessor in the partial files
    /// beside this one, by area.
    /// </summary>
    internal static partial class StringTable
    {
        private const int Count = 4225;
        private const int TailFirst = 4068;

        private static readonly string?[] Cache = new string?[Count];

        /// <summary>Returns literal <paramref name="index"/>; <paramref name="length"/> is its UTF-8 byte count.</summary>
        private static string DecodeString(int index, int offset, int length)
        {
            var value = Tail[index - TailFirst]
                ?? throw new InvalidOperationException("StringTable: literal " + index + " is not in the table");
            if (Encoding.UTF8.GetByteCount(value) != length)
                throw new InvalidOperationException("StringTable: literal " + index + " is not " + length + " bytes long");
            return Cache[index] = value;
        }

        /// <summary>Literals 4068..4224 in index order; null where no code of the build calls the accessor.</summary>
        private static readonly string?[] Tail =
        {
            null, // 4068
            "unexpected ", // 4069
            null, // 4070
            null, // 4071
            "open-lower-bound", // 4072
            "max is less than min", // 4073
            "nothing to repeat", // 4074
            "literal-brace", // 4075
            "missing ", // 4076
            "global inline flags", // 4077
            "unknown group extension", // 4078
            "missing ')'", // 4079
            "lookbehind-variable", // 4080
            "trailing backslash", // 4081
            "backref-group", // 4082
            "expected '{' name", // 4083
            "\\p", // 4084
            "\\u needs four hex digits", // 4085
            "\\x needs two hex digits", // 4086
            "missing ']'", // 4087
            "--", // 4088
            "&&", // 4089
            "~~", // 4090
            "||", // 4091
            "class-set-operation", // 4092
            "nested set opening", // 4093
            "set difference -[", // 4094
            "\\b inside a class", // 4095
            "bad range", // 4096
            "range end is a class escape", // 4097
            null, // 4098
            null, // 4099
            null, // 4100
            null, // 4101
            null, // 4102
            null, // 4103
            null, // 4104
            "category ", // 4105
            " not declared in rules/", // 4106
            "no digit check for the digit set ", // 4107
            "endswith", // 4108
            "X", // 4109
            "PROPN", // 4110
            null, // 4111
            null, // 4112
            null, // 4113
            null, // 4114
            null, // 4115
            null, // 4116
            null, // 4117
            null, // 4118
            null, // 4119
            null, // 4120
            null, // 4121
            "rules.json/rules/", // 4122
            "/gates/", // 4123
            "/audits/", // 4124
            " is not a string", // 4125
            null, // 4126
            "^[a-z][a-z0-9_]{0,63}$", // 4127
            null, // 4128
            null, // 4129
            null, // 4130
            null, // 4131
            null, // 4132
            null, // 4133
            "^[a-z0-9_.-]{1,96}$", // 4134
            "^[0-9A-Za-z]+(\\.[0-9a-z]+)*( ?\\([0-9a-z]+\\))?$", // 4135
            "/documents/", // 4136
            "repealed_on", // 4137
            "replaced_by", // 4138
            "requisites_only", // 4139
            "advisory", // 4140
            "editions", // 4141
            "amendments_checked", // 4142
            "on", // 4143
            "origin", // 4144
            "/editions/", // 4145
            "/clauses/", // 4146
            "page", // 4147
            "char_position", // 4148
            "clause_chars", // 4149
            null, // 4150
            null, // 4151
            null, // 4152
            null, // 4153
            null, // 4154
            null, // 4155
            null, // 4156
            null, // 4157
            null, // 4158
            null, // 4159
            null, // 4160
            null, // 4161
            null, // 4162
            null, // 4163
            null, // 4164
            null, // 4165
            null, // 4166
            null, // 4167
            null, // 4168
            null, // 4169
            null, // 4170
            null, // 4171
            null, // 4172
            null, // 4173
            null, // 4174
            null, // 4175
            null, // 4176
            null, // 4177
            null, // 4178
            null, // 4179
            null, // 4180
            null, // 4181
            null, // 4182
            null, // 4183
            null, // 4184
            null, // 4185
            null, // 4186
            null, // 4187
            null, // 4188
            null, // 4189
            "{3D}", // 4190
            "absent", // 4191
            "declined", // 4192
            "no pack", // 4193
            "checked against the local pack", // 4194
            "expiresAt", // 4195
            "candidate refused", // 4196
            "local norms check failed", // 4197
            "the verify key is forgotten: its last grant outlived the term", // 4198
            "days", // 4199
            "unpaid", // 4200
            "the server refused renewal as unpaid; the held pack and key are out", // 4201
            "the server could not be reached or refused the request; the pack is kept", // 4202
            "the renewed pack did not open with the held keys; kept it", // 4203
            "held pack renewed", // 4204
            null, // 4205
            null, // 4206
            null, // 4207
            null, // 4208
            null, // 4209
            null, // 4210
            null, // 4211
            null, // 4212
            null, // 4213
            null, // 4214
            null, // 4215
            null, // 4216
            null, // 4217
            null, // 4218
            null, // 4219
            null, // 4220
            null, // 4221
            null, // 4222
            null, // 4223
            null, // 4224
        };
    }
}
